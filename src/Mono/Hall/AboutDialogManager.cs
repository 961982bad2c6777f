using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Game.Client.Mono.Public;

namespace Game.Client.Mono.Hall
{
    class AboutDialogManager : DialogBase
    {
        public Text Version;
        public Text WechatPublic;
        public Text Phone;
        public Text QQ;
        public Text Email;
        public Text Company;

        void Start()
        {
            base.Start();

            Version.text = "版本号：" + Application.version;
            WechatPublic.gameObject.SetActive(!string.IsNullOrEmpty(AppConfig.WechatPublic));
            Phone.gameObject.SetActive(!string.IsNullOrEmpty(AppConfig.CompanyPhone));
            QQ.gameObject.SetActive(!string.IsNullOrEmpty(AppConfig.QQ));
            Email.gameObject.SetActive(!string.IsNullOrEmpty(AppConfig.Email));
            // Text is still written into hidden labels; only their visibility depends on the empty
            // check above.
            WechatPublic.text = "微信公众号：" + AppConfig.WechatPublic;
            Phone.text = "客服电话：" + AppConfig.CompanyPhone;
            QQ.text = "客服QQ：" + AppConfig.QQ;
            Email.text = "客服邮箱：" + AppConfig.Email;
            Company.text = Application.companyName + "版权所有";
        }
    }
}
