/*
 * Two-button prompt: InitDialog sets the text, an optional target seat and one callback per
 * button. Each button passes the stored seat to its callback, if one is set, and then closes the
 * dialog. byte.MaxValue is the seat used when none is given.
 */
using System;
using Game.Client.Mono.Public;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Game.Client.Mono.Game {
    /// <summary>
    /// 提示框
    /// </summary>
    internal class SendActionDialog : DialogBase {
        Action<byte> BtnCB1 = null;
        Action<byte> BtnCB2 = null;
        // 对象座位号
        byte TargetSeat = byte.MaxValue;

        public void OnButtonCB1() {
            if (BtnCB1 != null) {
                BtnCB1(TargetSeat);
            }
            Close();
        }

        public void OnButtonCB2() {
            if (BtnCB2 != null) {
                BtnCB2(TargetSeat);
            }
            Close();
        }

        public void InitDialog(string _text, byte target = byte.MaxValue, Action<byte> CB1  = null, Action<byte> CB2 = null) {
            transform.Find("Dialog/Text").GetComponent<Text>().text = _text;
            TargetSeat = target;
            BtnCB1 = CB1;
            BtnCB2 = CB2;
        }
    }
}
