/*
 * Settings dialog: Start copies five stored LocalStorage preferences into toggles, the change
 * handlers only log the change and update the music and audio icons, and HandleConfirm writes all
 * five back, starts or stops music, closes, and logs each value. Nothing is stored unless confirm
 * is pressed.
 */
using Game.Client.Mono.Public;
using UnityEngine.UI;

namespace Game.Client.Mono.Game
{
    class SettingManager : DialogBase
    {
        public Toggle Music;

        public Toggle Audio;

        public Toggle Enter;

        public Toggle Sit;

        public Toggle Speak;

        void Start()
        {
            base.Start();

            Music.isOn = LocalStorage.IsMusicOpen;
            Audio.isOn = LocalStorage.IsAudioOpen;
            Enter.isOn = LocalStorage.ShowEnterMessage;
            Sit.isOn = LocalStorage.ShowSitMessage;
            Speak.isOn = LocalStorage.ShowSpeakMessage;

            ChangeToggleImage(Music);
            ChangeToggleImage(Audio);

            AnalyticCustom.Setting("打开设置框", null);
        }

        void ChangeToggleImage(Toggle toggle)
        {
            // The first child's Image is shown only while the toggle is off.
            toggle.transform.GetChild(0).GetComponent<Image>().enabled = !toggle.isOn;
        }

        /// <summary>
        /// 音乐设置改变
        /// </summary>
        public void HandleMusicChange()
        {
            AnalyticCustom.Setting("音乐", null);
            ChangeToggleImage(Music);
        }

        /// <summary>
        /// 音效设置改变
        /// </summary>
        public void HandleAudioChange()
        {
            AnalyticCustom.Setting("音效", null);
            ChangeToggleImage(Audio);
        }

        /// <summary>
        /// 确定
        /// </summary>
        public void HandleConfirm()
        {
            LocalStorage.IsAudioOpen = Audio.isOn;
            LocalStorage.IsMusicOpen = Music.isOn;
            LocalStorage.ShowEnterMessage = Enter.isOn;
            LocalStorage.ShowSitMessage = Sit.isOn;
            LocalStorage.ShowSpeakMessage = Speak.isOn;

            // Only music is started or stopped here; the sound effect setting is only stored.
            if (Music.isOn)
            {
                MusicManager.Open();
            }
            else
            {
                MusicManager.Close();
            }
            
            Close();

            // Values are logged after Close, reading the toggles' final states.
            AnalyticCustom.Setting("音乐", Music.isOn);
            AnalyticCustom.Setting("音效", Audio.isOn);
            AnalyticCustom.Setting("显示人员进出消息", Enter.isOn);
            AnalyticCustom.Setting("显示人员坐下消息", Sit.isOn);
            AnalyticCustom.Setting("显示发言消息", Speak.isOn);
            AnalyticCustom.Setting("确定按钮", null);
        }
    }
}
