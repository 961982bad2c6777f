/*
 * Runs the welcome screen. It connects to the server, subscribes to login-related messages, and
 * then either logs in automatically with the last saved login type or waits for a login button.
 * The LoginInfo, Rooms, PropsList, GoodsList and AllTitles messages each raise the target progress
 * by 0.2. Update fills the bar toward that target and loads the hall once the bar is full, saving
 * the login type for the next launch. An Upgrade message pauses automatic login until its dialog
 * is closed. WeChat authorisation returns through the static BackFromWechatLogin, which reaches
 * this screen through the static instance set in Start.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Game.Client.Mono.Public;
using Game.Client.Mono.PlatformSpecific;
using Game.Client.Mono.Widget;

namespace Game.Client.Mono.Welcome
{
    public class CanvasWelcome : MonoBehaviour
    {
        private const byte progressCount = 5;

        public GameObject BtnLogin;
        public GameObject ProgressBar;
        public Image BarImage;
        public Text Version;

        public GameObject WechatLoginBtn;
        public GameObject AppleLoginBtn;

        public GameObject Qrcode;

        /// <summary>
        /// Assigned in Start so the static BackFromWechatLogin callback can reach the live screen;
        /// that callback depends on Start having run first.
        /// </summary>
        private static CanvasWelcome instance = null;

        /// <summary>
        /// Target fill for the bar, raised 0.2 per data message; five messages bring it to about 1,
        /// while BarImage.fillAmount only catches up gradually.
        /// </summary>
        private float progress;
        /// <summary>
        /// Set as soon as a login is sent, so Update does not send another one on each later frame.
        /// </summary>
        private bool hasSendLogin = false;
        /// <summary>
        /// Set when WeChat authorisation is requested; a second WeChat rejection from the server
        /// then shows a dialog instead of asking for authorisation again.
        /// </summary>
        private bool hasGetWechatAuth = false;
        /// <summary>
        /// Starts true and is false only while an upgrade dialog is open, which keeps Update from
        /// logging in automatically.
        /// </summary>
        private bool hasHandleUpgradeMessage = true;//处理升级消息的标识
        /// <summary>
        /// Holds a LoginType value as a byte; EnterHall writes it to LocalStorage.LastLoginType so
        /// the next launch can log in the same way.
        /// </summary>
        private byte loginType;

        /// <summary>
        /// Static, so it outlasts reloads of this scene in the same process; once true it enables
        /// automatic login and skips the version analytics call.
        /// </summary>
        public static bool isLoginEver = false;
        /// <summary>
        /// Set from a forced upgrade message and never cleared here, so a forced upgrade stops
        /// automatic login for the rest of this screen's life.
        /// </summary>
        private bool isMustUpgrade = false;


        /// <summary>
        /// CanLogin is cleared before connecting so that no login can start until the server side
        /// sets it again; observers are registered after ConnectServer is called.
        /// </summary>
        void Start()
        {
            Version.text = "Version:" + Application.version;
            InitBtn();
            //初始化状态
            DataRuntime.CanLogin = false;

            //连接服务器
            DataRuntime.ConnectServer();
            BarImage.fillAmount = 0;
            instance = this;

            //添加消息观察者
            DataRuntime.AddObserver(this, MessageID.LoginInfo);
            DataRuntime.AddObserver(this, MessageID.Rooms);
            DataRuntime.AddObserver(this, MessageID.ServerConfig);
            DataRuntime.AddObserver(this, MessageID.PropsList);
            DataRuntime.AddObserver(this, MessageID.GoodsList);
            DataRuntime.AddObserver(this, MessageID.AllTitles);
            DataRuntime.AddObserver(this, MessageID.ThirdPartyLogin);
            DataRuntime.AddObserver(this, MessageID.Upgrade);
            DataRuntime.AddObserver(this, MessageID.QRCode);

            MessageBoxManager.ShowLoading("连接服务器");

            //登录过最新版本，或者曾经登陆过（在welcome界面长时间停留），直接使用上个版本的用户登录方式，跳过升级提示
            if(isLoginEver || LocalStorage.LastLoginType != -1)
            {
                ShowProgress();
                loginType = (byte)LocalStorage.LastLoginType;
            }
        }

        void Update()
        {
            UpdateProgress();

            // Automatic login is only tried once the network status is ConnectOK, and it is
            // checked again on every frame until it is sent.
            if (DataRuntime._status == DataRuntime.NetStatus.ConnectOK)
            {
                //没发送登录，且可以登录
                if (isLoginEver || LocalStorage.LastLoginType != -1)
                {
                    // All four checks must pass: nothing sent yet, the server allows login, no
                    // upgrade dialog is open, and no forced upgrade is pending.
                    if (hasSendLogin == false && DataRuntime.CanLogin && hasHandleUpgradeMessage && !isMustUpgrade)
                    {
                        hasSendLogin = true;
                        // A saved type outside Visit, WeChat and Apple sends nothing, yet
                        // hasSendLogin stays true, so no retry follows.
                        if (loginType == (byte)LoginType.Visit)
                            VisitLogin();
                        else if (loginType == (byte)LoginType.Wechat)
                            ThirdPartLogin_Wechat();
                        else if (loginType == (byte)LoginType.Apple)
                            HandleAppleLogin();
                    }
                }
            }
        }

        //初始化按钮状态
        private void InitBtn()
        {
            AppleLoginBtn.SetActive(false);
            AppleLoginBtn.SetActive(false);
            Qrcode.SetActive(false);
        }

        /// <summary>
        /// Downloads the QR image from url and shows it in the child named Qrcode; its parent is
        /// the Qrcode panel, which is activated as well.
        /// </summary>
        IEnumerator GetQrcode(string url)
        {
            WWW www = new WWW(url);
            yield return www;

            string status;  //网络失败时没有STATUS
            // A response counts as success only if it has a STATUS header that contains 200; on
            // failure the loading overlay is left showing.
            if (!www.responseHeaders.TryGetValue("STATUS", out status) || !status.Contains("200"))
            {
                Debug.LogWarning("Get order failed. Status=" + status);
            }
            else
            {
                Debug.Log("Get qrcode");
                MessageBoxManager.HideLoading();
                Texture2D texture = www.texture;
                Transform qrcode = Qrcode.transform.Find("Qrcode");
                qrcode.parent.gameObject.SetActive(true);
                qrcode.GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            }

            // Disposes the request on both paths, after the texture has already been turned into a
            // sprite.
            www.Dispose();
        }

        /// <summary>
        /// Moves the bar 0.02 per frame toward progress; for example, going from 0 to 0.4 takes 20
        /// frames. Image.fillAmount is clamped at 1, so EnterHall runs on every frame once the bar
        /// is full.
        /// </summary>
        void UpdateProgress()
        {
            if (BarImage.fillAmount < this.progress)
            {
                BarImage.fillAmount += 0.02f;

            }

            if (BarImage.fillAmount >= 1)
            {
                EnterHall();
            }
        }
        void AddProgress()
        {
            progress += 0.2f;
        }

        /// <summary>
        /// Sends each message to its handler by header id; the five data messages, including
        /// LoginInfo, add progress, while the others only change login or dialog state.
        /// </summary>
        void OnMessage(IMessage msg)
        {
            switch ((MessageID)msg._header._id)
            {
                case MessageID.LoginInfo:
                    DoMessage((LoginInfoMessage)msg);
                    AddProgress();
                    break;
                case MessageID.ServerConfig:
                    DoMessage((ServerConfigMessage)msg);
                    break;
                case MessageID.Rooms:
                    AddProgress();
                    break;
                case MessageID.PropsList:
                    AddProgress();
                    break;
                case MessageID.GoodsList:
                    AddProgress();
                    break;
                case MessageID.AllTitles:
                    AddProgress();
                    break;
                case MessageID.ThirdPartyLogin:
                    DoMessage((ThirdPartyLoginMessage)msg);
                    break;
                case MessageID.Upgrade:
                    DoMessage((UpgradeMessage)msg);
                    break;
                case MessageID.QRCode:
                    DoQrcodeMessage((QRCodeMessage)msg);
                    break;
            }
        }

        /// <summary>
        /// The version analytics call runs only before the first hall entry and passes whether
        /// _loginTimes equals 1; the login button is then swapped for the bar.
        /// </summary>
        void DoMessage(LoginInfoMessage message)
        {
            if (!isLoginEver)
                AnalyticCustom.Version(message._loginTimes == 1);

            ShowProgress();
        }

        /// <summary>
        /// Hides the loading overlay only if CanLogin is already true when the config arrives.
        /// </summary>
        void DoMessage(ServerConfigMessage message)
        {
            if (DataRuntime.CanLogin)
            {
                MessageBoxManager.HideLoading();
            }
        }
        /// <summary>
        /// A result of 0 is ignored. For WeChat, the first rejection starts authorisation and a
        /// repeat rejection after authorisation shows a dialog.
        /// </summary>
        void DoMessage(ThirdPartyLoginMessage message)
        {
            Debug.LogFormat("Get ThirdPartyLoginMessage, _type={0}, _result={1}", message._type, message._result);

            if(message._result == 0)
                return;

            if(message._type == (byte)LoginType.Wechat)
            {
                Debug.Log("hasGetWechatAuth=" + hasGetWechatAuth);
                if(hasGetWechatAuth)
                {
                     MessageBoxManager.ShowMessageDialog("微信登录异常，请选择游客登录", null);
                     MessageBoxManager.HideLoading();
                }
                else
                {
                    GetWechatAuth();
                }
            }
        }

        /// <summary>
        /// Blocks automatic login while the dialog is open. Confirming opens the download URL, and
        /// for a forced upgrade it first shows a dialog whose button quits the game. The last
        /// callback sets the flag back to true.
        /// </summary>
        void DoMessage(UpgradeMessage message)
        {
            hasHandleUpgradeMessage = false;
            isMustUpgrade = message._beMust;
            MessageBoxManager.ShowMessageDialog(message._info, () =>
            {
                if (isMustUpgrade)
                    MessageBoxManager.ShowMessageDialog("新的版本已经开始下载，请在浏览器或通知栏中查看并安装", Application.Quit, "退出游戏", false);
                Application.OpenURL(AppConfig.DownloadUrl);
            }, "下载", message._beMust,
            () =>
            {
                hasHandleUpgradeMessage = true;
            });
        }

        /// <summary>
        /// Only type 1 starts the QR download; other types are only logged.
        /// </summary>
        void DoQrcodeMessage(QRCodeMessage msg)
        {
            Debug.LogFormat("Get QRCodeMessage. type={0}, code={1}, url={2}", msg._type, msg._code, msg._url);

            if (msg._type == 1)
            {
                StartCoroutine(GetQrcode(msg._url));
            }
        }

        /// <summary>
        /// Marks the process as logged in and saves the login type, which Start and Update read to
        /// log in automatically later.
        /// </summary>
        void EnterHall()
        {
            SceneController.LoadScene(SceneType.Hall);
            isLoginEver = true;
            LocalStorage.LastLoginType = (int)loginType;
        }

        /// <summary>
        /// Also hides the QR panel so it does not cover the progress bar.
        /// </summary>
        void ShowProgress()
        {
            BtnLogin.SetActive(false);
            Qrcode.SetActive(false);
            ProgressBar.SetActive(true);
        }

        void HideProgress()
        {
            BtnLogin.SetActive(true);
            ProgressBar.SetActive(false);
        }

        /// <summary>
        /// If no WeChat code is stored, authorisation runs and its result arrives in
        /// BackFromWechatLogin; otherwise the stored code is sent straight away.
        /// </summary>
        public void HandleWeChatLogin()
        {
            if (string.IsNullOrEmpty(LocalStorage.WechatCode))
            {
                GetWechatAuth();
            }
            else
            {
                loginType = (byte)LoginType.Wechat;
                ThirdPartLogin_Wechat();
            }
        }

        public void HandleVisitLogin()
        {
            loginType = (byte)LoginType.Visit;
            VisitLogin();
            ShowProgress();
        }

        /// <summary>
        /// Authenticates the local Social user. On success, its id is sent as the login code. On
        /// failure, the saved type is cleared and a dialog offers only to quit.
        /// </summary>
        public void HandleAppleLogin()
        {
            Social.localUser.Authenticate((bool success) =>
            {
                if (success)
                {
                    Debug.Log("Authentication successful");
                    string userInfo = "Username: " + Social.localUser.userName +
                                        "\nUser ID: " + Social.localUser.id +
                                        "\nIsUnderage: " + Social.localUser.underage;
                    Debug.Log(userInfo);
                    loginType = (byte)LoginType.Apple;
                    ThirdPartLogin_Apple(Social.localUser.id);
                    ShowProgress();
                }
                else
                {
                    Debug.Log("Authentication failed");
                    LocalStorage.LastLoginType = -1;
                    HideProgress();
                    MessageBoxManager.ShowMessageDialog("苹果登录授权失败，退出并重新启动后可重新授权", Application.Quit, "退出游戏", false);
                }
            });
        }

        void GetWechatAuth()
        {
            Debug.Log("GetWechatAuth");
            MessageBoxManager.ShowLoading("授权中");
            hasGetWechatAuth = true;
            StartCoroutine(WechatLogin());
        }

        IEnumerator WechatLogin()
        {
            // The wait is 20 frames' worth of the last frame time; at 60 fps that is about 20 ×
            // 0.0167 ≈ 0.33 s.
            yield return new WaitForSeconds(20f * Time.deltaTime);
            if (Wechat.IsWechatInstalled())
            {
                Wechat.SendAuthentication();
            }
            else
            {
                MessageBoxManager.ShowMessageDialog("您没有安装微信", null);
                MessageBoxManager.HideLoading();
            }
        }

        /// <summary>
        /// Called from outside with the WeChat auth code. A non-empty code is stored and sent; an
        /// empty one resets the auth flag and the saved type and shows the login button again.
        /// </summary>
        public static void BackFromWechatLogin(string code)
        {
            MessageBoxManager.HideLoading();
            if (!string.IsNullOrEmpty(code))
            {
                LocalStorage.WechatCode = code;
                // Set here so Update does not send a second login for the same code.
                instance.hasSendLogin = true;
                instance.ShowProgress();

                instance.loginType = (byte)LoginType.Wechat;
                instance.ThirdPartLogin_Wechat();
            }
            else
            {
                instance.hasGetWechatAuth = false;
                LocalStorage.LastLoginType = -1;
                instance.HideProgress();
            }
        }

        #region 发送第三方登录
        /// <summary>
        /// Sends an empty LoginMessage; loginType must already be Visit so EnterHall saves the
        /// right type.
        /// </summary>
        void VisitLogin()
        {
            hasSendLogin = true;
            LoginMessage message = new LoginMessage();
            DataRuntime.SendMessage(message);
        }
        
        /// <summary>
        /// The message type comes from loginType, so callers set loginType to WeChat before calling
        /// this; on the automatic path it comes from LastLoginType.
        /// </summary>
        void ThirdPartLogin_Wechat()
        {
            ThirdPartyLoginMessage message = new ThirdPartyLoginMessage();
            message._baseInfo = LocalStorage.DeviceInfo;
            message._code = LocalStorage.WechatCode;
            message._type = loginType;

            DataRuntime.SendMessage(message);
            Debug.Log("Send ThirdPartyLoginMessage");
        }

        /// <summary>
        /// Uses the same message as WeChat login, with the Social user id in place of the WeChat
        /// code.
        /// </summary>
        void ThirdPartLogin_Apple(string gameCenterID)
        {
            ThirdPartyLoginMessage message = new ThirdPartyLoginMessage();
            message._baseInfo = LocalStorage.DeviceInfo;
            message._code = gameCenterID;
            message._type = loginType;

            DataRuntime.SendMessage(message);
            Debug.LogFormat("Send ThirdPartyLoginMessage, code={0}", message._code);
        }
        #endregion
    }
}
