/*
 * Drives a panel that expands to list the living werewolf seats and their kill choices with a
 * countdown, and collapses back to a room-id strip. OpenBox fills up to six labels from GameData
 * and sets the open flag. Update then grows the height each frame until the info child appears.
 * CountdownEnd clears the flag, so Update shrinks the panel again and re-shows RoomID.
 */
using Game.Client.Mono.Widget;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Game.Client.Mono.Game
{
    public class RoomNumberBoxCtrl : MonoBehaviour
    {
        private bool isOpen = false;
        private readonly float[] _height = { 37, 350 };

        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {
            if (isOpen)
            {
                Rect rect = GetComponent<RectTransform>().rect;
                if (rect.height == _height[1])
                {
                    transform.Find("WerewolfKillInfo").gameObject.SetActive(true);
                }
                else
                {
                    // Height changes by 2000 units per second, clamped to the remaining gap so it
                    // lands exactly on 350 and the equality test above can pass. At 60 fps each
                    // frame adds about 33, so going from 37 to 350 takes about 10 frames.
                    float height = 2000 * Time.deltaTime > (_height[1] - rect.height) ? _height[1] - rect.height : 2000 * Time.deltaTime;
                    GetComponent<RectTransform>().sizeDelta = new Vector2(rect.width, rect.height + height);
                }
            }
            else
            {
                Rect rect = GetComponent<RectTransform>().rect;
                if (rect.height <= _height[0])
                {
                    transform.Find("RoomID").gameObject.SetActive(true);
                }
                else
                {
                    float height = 2000 * Time.deltaTime > (rect.height - _height[0]) ? rect.height - _height[0] : 2000 * Time.deltaTime;
                    GetComponent<RectTransform>().sizeDelta = new Vector2(rect.width, rect.height - height);
                }
            }
        }
        public void CountdownChange(int time)
        {
            transform.Find("WerewolfKillInfo/Timer").GetComponent<Text>().text = time.ToString();
        }
        public void CountdownEnd()
        {
            isOpen = false;
            // The info child is hidden at once, before Update starts shrinking the panel.
            transform.Find("WerewolfKillInfo").gameObject.SetActive(false);
        }
        public void OpenBox(int time)
        {
            transform.Find("RoomID").gameObject.SetActive(false);
            InitContent();
            isOpen = true;
            CountdownChange(time);
        }
        /// <summary>
        /// Scans seats 0 to UserCount-1 and fills Wolf1 to Wolf6, in seat order, with each living
        /// werewolf, marking offline ones. Labels after the last one filled are blanked. WolfSeat
        /// maps each seat to its label number so SetWolfHandle can reach the right line.
        /// </summary>
        private void InitContent()
        {
            int index = 0;
            WolfSeat.Clear();
            for (int i = 0; i < RoomManager.RoomConfig.UserCount; i++)
            {
                if (GameData.Data._status[i].BeWerewolf && !GameData.Data._status[i].Dead)
                {
                    Text text = transform.Find(string.Format("WerewolfKillInfo/Wolf{0}", index + 1)).GetComponent<Text>();
                    if (GameData.Data._status[i].Offline)
                    {
                        text.text = string.Format("{0}号狼人:已掉线", i + 1);
                    }
                    else
                    {
                        text.text = string.Format("{0}号狼人:等待操作", i + 1);
                    }
                    WolfSeat.Add(i, index + 1);
                    if (++index >= 6)
                    {
                        break;
                    }
                }
            }
            for (int i = index; i < 6; i++)
            {
                transform.Find(string.Format("WerewolfKillInfo/Wolf{0}", i + 1)).GetComponent<Text>().text = string.Empty;
            }
        }
        Dictionary<int, int> WolfSeat = new Dictionary<int, int>();
        /// <summary>
        /// Seats not recorded by the last InitContent are ignored. A kill of 0xFF gets its own
        /// message. Any other value is shown one-based, so kill 4 appears as player 5.
        /// </summary>
        public void SetWolfHandle(int seat, int kill)
        {
            if (WolfSeat.ContainsKey(seat))
            {
                Text text = transform.Find(string.Format("WerewolfKillInfo/Wolf{0}", WolfSeat[seat])).GetComponent<Text>();
                if (kill == 0xFF)
                {
                    text.text = string.Format("{0}号狼人:选择弃刀", seat + 1);
                }
                else
                {
                    text.text = string.Format("{0}号狼人:选择杀{1}号玩家", seat + 1, kill + 1);
                }
            }
        }
    }
}
