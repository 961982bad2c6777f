/*
 * Keeps one static mute flag that survives between instances and applies the toggle's state to
 * music, sound effects and voice chat. Start restores the toggle from the flag, and the toggle's
 * graphic is hidden while muted.
 */
using Game.Client.Mono.Public;
using UnityEngine;
using UnityEngine.UI;
using VoiceChat;

namespace Game.Client.Mono.Game
{
    class MuteManager : MonoBehaviour
    {
        static bool mute = false;

        Toggle toggle;

        void Start()
        {
            toggle = GetComponent<Toggle>();
            toggle.targetGraphic.enabled = !mute;
            toggle.isOn = mute;
            Mute();
        }

        public void HandleValueChange()
        {
            // Mute reads toggle.isOn itself, so it uses the new value even though the flag is
            // stored afterwards.
            Mute();
            mute = toggle.isOn;
            toggle.targetGraphic.enabled = !mute;
        }

        void Mute()
        {
            MusicManager.Mute(toggle.isOn);
            AudioManager.Mute(toggle.isOn);
            VoiceChatManager.Mute(toggle.isOn);
        }
    }
}
