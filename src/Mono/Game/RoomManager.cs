/*
 * Holds the client's static room state (ids, own seat, root canvas, config, status, role label)
 * together with helpers that act on it. Seat mapping, head-box moves and chat lines all read
 * RootCanvas, so it must be assigned first. The two UI helpers return early while it is null;
 * GetPlayerLocation has no such check. The other helpers pass work to networking, voice chat and
 * audio, with SeatID as the local seat.
 */
using System;
using System.Collections.Generic;
using Werewolf;
using UnityEngine;
using Game.Client.Mono.Public;

namespace Game.Client.Mono.Game
{
    class RoomManager
    {
        static public int RoomID = -1;
        static public int TableID = -1;
        static public Int16 SeatID = 1;

        static public CanvasGame RootCanvas = null;

        static public WerewolfConfig RoomConfig = new WerewolfConfig(0);

        static public GameStatus GameCurrentStatus = GameStatus.Stand;

        static public string PlayerRole = "神秘角色";

        /// <summary>
        /// A chair out of range gives Vector3.zero. A seated player sees the table rotated so that
        /// their own seat is slot 0. With 12 players and SeatID 3, chair 1 uses slot (1 + 12 - 3) %
        /// 12 = 10. Onlookers use chair ids unchanged. The first index picks the layout for the
        /// current player count.
        /// </summary>
        static public Vector3 GetPlayerLocation(byte chair_id)
        {
            if (RootCanvas.PlayerNumber <= chair_id)
            {
                return Vector3.zero;
            }
            
            return  RootCanvas.Locations[RootCanvas.PlayerNumber][RootCanvas.IsOnlooker(SeatID)? chair_id:(chair_id + RootCanvas.PlayerNumber -SeatID)%RootCanvas.PlayerNumber];
        }

        static public void MoveHeadBoxes(int number)
        {
            if (!RootCanvas) return;
            HeadBoxCtrl[] headBoxes = RootCanvas.GetComponentsInChildren<HeadBoxCtrl>();
            foreach (var i in headBoxes)
            {
                i.MoveHeadBox(number);
            }

        }


        static public void AddMessageToChatBox(string str)
        {
            if (!RootCanvas) return;
            Transform content = RootCanvas.transform.Find("ChatBox/ScrollBox/Viewport/Content");
            RectTransform vertical = content.GetComponent<RectTransform>();
            // The content's current height is the span used for placement. The loop below sums the
            // heights of the existing items only, since the new one is created afterwards.
            float parent_height = vertical.sizeDelta.y;
            float current_height = 0;
            float spacing = 8;
            foreach (Transform child in content)
            {
                current_height += child.GetComponent<RectTransform>().sizeDelta.y;
            }
            GameObject obj = Utilities.CreateInstantiate(RootCanvas.GetComponent<CanvasGame>().ChatBoxItemPre, content);
            obj.transform.Find("Text").GetComponent<UnityEngine.UI.Text>().text = str;
            RectTransform rect = obj.transform.Find("Text").gameObject.GetComponent<RectTransform>();
            UnityEngine.UI.Text text = obj.transform.Find("Text").gameObject.GetComponent<UnityEngine.UI.Text>();
            rect.sizeDelta = new Vector2(rect.sizeDelta.x, text.preferredHeight + spacing);
            obj.GetComponent<RectTransform>().sizeDelta = rect.sizeDelta;
            // The new item is placed just below the existing ones, at parent_height minus their
            // summed height.
            obj.transform.localPosition = new Vector3(0, parent_height - current_height, 0);
            current_height += rect.sizeDelta.y;
            // On overflow, the content grows to the total and every item, the new one included, is
            // shifted up by the excess. With parent 300, items 280 and a new item of 40, the
            // height becomes 320 and each item shifts by 20.
            if (current_height > parent_height)
            {
                RectTransform rtf = content.GetComponent<RectTransform>();
                rtf.sizeDelta = new Vector2(rtf.sizeDelta.x, current_height);
                foreach (Transform child in content)
                {
                    child.localPosition = new Vector3(0, child.localPosition.y + current_height - parent_height);
                }
            }
            // When the content is scrolled below -200, it moves down by the new item's height.
            // Otherwise it snaps back to 0.
            if (content.localPosition.y < -200)
            {
                content.localPosition = new Vector3(0, content.localPosition.y - rect.sizeDelta.y, 0);
            }
            else
            {
                content.localPosition = new Vector3(0, 0, 0);
            }
        }

        /// <summary>
        /// Unused targets default to 0xFF. The message carries the current stage from GameData and
        /// the own seat, cast to byte, as sender.
        /// </summary>
        static public void SendPlayerAction(GameAction action, byte to0 = 0xFF, byte to1 = 0xFF)
        {
            Debug.LogFormat("发送玩家动作: action = {0}; _to0 = {1}; _to1 = {2}", action, to0, to1);
            DataRuntime.SendMessage(new GameActionMessage
            {
                _stage = GameData.Data._stage,
                _action = (byte)action,
                _from = (byte)SeatID,
                _to0 = to0,
                _to1 = to1
            });
        }

        static public void OpenMic()
        {
            // A player whose status is Escape has the microphone closed instead of opened.
            if (GameData.Data._status[SeatID].Escape)
            {
                CloseMic();
                return;
            }
            VoiceChat.VoiceChatManager.OpenMicrophone();
        }

        static public void CloseMic()
        {
            VoiceChat.VoiceChatManager.CloseMicrophone();
        }

        static public float PlayGameVoice(List<SourceType> list)
        {
            // If both markers are present, the day handling runs first and the night music is set
            // last. The return value is whatever PlayJudgeAudio gives for the whole list.
            if (list.FindIndex(x => x == SourceType.BeginDay) >= 0)
            {
                MusicManager.ToggleBackgroundMusic(MusicType.None);
                AudioManager.PlayOneShot(SourceType.DayBegin);
            }
            if (list.FindIndex(x => x == SourceType.BeginNight) >= 0)
            {
                MusicManager.ToggleBackgroundMusic(MusicType.DarkNight);
            }
            return AudioManager.PlayJudgeAudio(list.ToArray());
        }
    }
}
