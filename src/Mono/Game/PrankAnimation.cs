/*
 * Plays short one-off UI animations that travel between players' seats on the game canvas.
 * RunAction is the only public entry. It normalizes the two seat bytes, maps the action name to a
 * private routine, and converts seats to canvas positions through RoomManager.GetPlayerLocation.
 * Each routine builds its sprite with CreateGameObject, gives a step list to the sprite's
 * SerialAnimation and calls SetIsDestroy(true). The two sheriff routines also hide or show the
 * badge on HeadBoxCtrl components found under RoomManager.RootCanvas, between those steps.
 */
using Game.Client.Mono.Public;
using Game.Client.Mono.Widget;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Game.Client.Mono.Game
{
    class PrankAnimation
    {
        /// <summary>
        /// Seats are zero-based chair ids, and byte.MaxValue marks an absent player, as the range
        /// checks below treat it. Any name other than the six listed falls through the switch and
        /// plays nothing.
        /// </summary>
        static public void RunAction(byte _from, byte _to, string name)
        {
            // A sender outside the table is not rejected. For example, 200 with 12 players becomes
            // byte.MaxValue, so the sheriff routines take their no-sender branch and
            // GetPlayerLocation gives Vector3.zero.
            if (_from >= RoomManager.RootCanvas.PlayerNumber) _from = byte.MaxValue;
            // A target outside the table drops the whole call, except byte.MaxValue, which is let
            // through as an explicit no-target value.
            if (_to >= RoomManager.RootCanvas.PlayerNumber && _to != byte.MaxValue) return;

            switch (name)
            {
                case "flower":
                    RunFlower(RoomManager.GetPlayerLocation(_from), RoomManager.GetPlayerLocation(_to));
                    break;
                case "egg":
                    RunEgg(RoomManager.GetPlayerLocation(_from), RoomManager.GetPlayerLocation(_to));
                    break;
                case "brick":
                    RunBrick(RoomManager.GetPlayerLocation(_from), RoomManager.GetPlayerLocation(_to));
                    break;
                case "beer":
                    RunBeer(RoomManager.GetPlayerLocation(_from), RoomManager.GetPlayerLocation(_to));
                    break;
                case "give_sheriff":
                    RunGiveSheriff(_from, _to);
                    break;
                case "destroy_sheriff":
                    RunDestroySheriff(_from, _to);
                    break;
            }
        }

        /// <summary>
        /// Builds a UI Image with a SerialAnimation and loads the texture at path onto it. It
        /// places the object under the root canvas, on the canvas's layer, at local position from,
        /// with identity rotation, unit scale and a centred pivot. Callers then override pivot,
        /// size or scale.
        /// </summary>
        static private GameObject CreateGameObject(string path, Vector3 from)
        {
            GameObject go = new GameObject("PrankAnimation");
            go.AddComponent<Image>();
            go.AddComponent<SerialAnimation>();
            LoadImage.LoadTexture(path, go);
            go.layer = RoomManager.RootCanvas.gameObject.layer;
            RectTransform rect = go.transform as RectTransform;
            // Adding the Image gives the object a RectTransform, so the cast is expected to
            // succeed. If it did not, the object would stay unparented at its default position.
            if (rect)
            {
                rect.SetParent(RoomManager.RootCanvas.transform);
                rect.localPosition = from;
                rect.localRotation = Quaternion.identity;
                rect.localScale = Vector3.one;
                rect.pivot = new Vector2(0.5f, 0.5f);
            }
            return go;
        }

        static private void RunFlower(Vector3 _from, Vector3 _to)
        {
            // Both ends shift by the same (40, -40), so the travel vector is unchanged. Only the
            // sprite's placement relative to each seat location moves.
            _from += new Vector3(40, -40);
            _to += new Vector3(40, -40);
            GameObject go = CreateGameObject("PrankAnimation/ui_dh_xianhua1.png", _from);
            // The off-centre pivot (0.8, 0.2) makes the rotation steps turn the sprite about a
            // point near its lower-right corner rather than its centre.
            go.GetComponent<RectTransform>().pivot = new Vector2(0.8f, 0.2f);
            go.GetComponent<RectTransform>().sizeDelta = new Vector2(120, 132);
            SerialAnimation action = go.GetComponent<SerialAnimation>();
            // Steps are given in argument order. First a SerialAction with count 2 wrapping a +30
            // and a -30 degree z rotation, then a frame swap, then the move to the target, and
            // last the fade to 0.
            action.Create(
                new SerialAction(2, new Rotate(action.transform, 0.2f, new Vector3(0, 0, 30)), new Rotate(action.transform, 0.2f, new Vector3(0, 0, -30))),
                new InFrame(action.transform, 0.2f, 10, new List<string> { "PrankAnimation/ui_dh_xianhua6.png" }),
                new MoveTo(action.transform, 0.5f, _to),
                new FadeTo(action.transform, 0.5f, 0)
                );
            action.SetIsDestroy(true);
        }

        static private void RunEgg(Vector3 _from, Vector3 _to)
        {
            // Egg and beer use no offset and keep the centred pivot from CreateGameObject, so the
            // sprite's centre goes from one seat location to the other.
            GameObject go = CreateGameObject("PrankAnimation/ui_dh_jidan1.png", _from);
            go.GetComponent<RectTransform>().sizeDelta = new Vector2(130, 129);
            SerialAnimation action = go.GetComponent<SerialAnimation>();
            // Unlike the flower, the move comes first, so the frame list and the fade happen at
            // the target.
            action.Create(
                new MoveTo(action.transform, 0.5f, _to),
                new InFrame(action.transform, 0.4f, 10, new List<string> { "PrankAnimation/ui_dh_jidan2.png", "PrankAnimation/ui_dh_jidan2.png", "PrankAnimation/ui_dh_jidan3.png", "PrankAnimation/ui_dh_jidan4.png" }),
                new FadeTo(action.transform, 0.3f, 0)
                );
            action.SetIsDestroy(true);
        }

        static private void RunBrick(Vector3 _from, Vector3 _to)
        {
            // Both ends shift by (-10, -10). With the (0.4, 0.4) pivot below, the -30 then +60
            // degree rotations after the move turn about a point slightly off the sprite's centre.
            _from += new Vector3(-10, -10);
            _to += new Vector3(-10, -10);
            GameObject go = CreateGameObject("PrankAnimation/ui_dh_paizhuan1.png", _from);
            go.GetComponent<RectTransform>().pivot = new Vector2(0.4f, 0.4f);
            go.GetComponent<RectTransform>().sizeDelta = new Vector2(200, 242);
            SerialAnimation action = go.GetComponent<SerialAnimation>();
            action.Create(
                new MoveTo(action.transform, 0.5f, _to),
                new SerialAction(1, new Rotate(action.transform, 0.2f, new Vector3(0, 0, -30)), new Rotate(action.transform, 0.2f, new Vector3(0, 0, 60))),
                new InFrame(action.transform, 0.4f, 10, new List<string> { "PrankAnimation/ui_dh_paizhuan5.png", "PrankAnimation/ui_dh_paizhuan6.png", "PrankAnimation/ui_dh_paizhuan7.png", "PrankAnimation/ui_dh_paizhuan8.png" })
                );
            action.SetIsDestroy(true);
        }

        static private void RunBeer(Vector3 _from, Vector3 _to)
        {
            GameObject go = CreateGameObject("PrankAnimation/ui_dh_pijiu1.png", _from);
            go.GetComponent<RectTransform>().sizeDelta = new Vector2(200f, 100f);
            SerialAnimation action = go.GetComponent<SerialAnimation>();
            // This sequence has no fade step: only the move and the five-frame list.
            action.Create(
                new MoveTo(action.transform, 0.5f, _to),
                new InFrame(action.transform, 0.6f, 10, new List<string> { "PrankAnimation/ui_dh_pijiu2.png", "PrankAnimation/ui_dh_pijiu3.png", "PrankAnimation/ui_dh_pijiu4.png", "PrankAnimation/ui_dh_pijiu5.png", "PrankAnimation/ui_dh_pijiu6.png" })
                );
            action.SetIsDestroy(true);
        }

        /// <summary>
        /// Both seats get the same (-40, 40) offset. With no giver,
        /// GetPlayerLocation(byte.MaxValue) returns Vector3.zero, so the badge starts at (-40, 40)
        /// on the canvas.
        /// </summary>
        static private void RunGiveSheriff(byte _from, byte _to)
        {
            Vector3 from = RoomManager.GetPlayerLocation(_from) + new Vector3(-40, 40);
            Vector3 to = RoomManager.GetPlayerLocation(_to) + new Vector3(-40, 40);
            GameObject gameObject = CreateGameObject("Card/Small/Sheriff.png", from);
            RectTransform rect = gameObject.transform as RectTransform;
            rect.sizeDelta = new Vector2(62, 59);
			
			SerialAnimation action = gameObject.GetComponent<SerialAnimation>();
            // With no giver, the badge starts at 10x scale and fully transparent. Inside a
            // ParallelAction it moves, shrinks to scale 1 and fades in together. After that, the
            // receiver's head box gets ShowSheriffCard with argument 1.
            if (_from == byte.MaxValue)
            {
                // Head boxes are canvas children named by one-based seat; seat 0 is found as
                // Player1.
                HeadBoxCtrl headBox = RoomManager.RootCanvas.transform.Find(string.Format("Player{0}", _to + 1)).GetComponent<HeadBoxCtrl>();
                rect.localScale = new Vector3(10, 10, 1);
                gameObject.transform.GetComponent<Image>().color = new Color(1, 1, 1, 0);
                action.Create(
                    new ParallelAction(
                        new MoveTo(action.transform, 0.5f, to),
                        new ScaleTo(action.transform, 0.5f, Vector3.one),
                        new FadeTo(action.transform, 0.5f, 1)
                        ),
                    new FunctionCB<byte>(headBox.ShowSheriffCard, 1));
            }
            else
            {
                // For a transfer, the giver's badge is hidden before the move step, and the
                // receiver's badge is shown only after it.
                HeadBoxCtrl from_headBox = RoomManager.RootCanvas.transform.Find(string.Format("Player{0}", _from + 1)).GetComponent<HeadBoxCtrl>();
                HeadBoxCtrl to_headBox = RoomManager.RootCanvas.transform.Find(string.Format("Player{0}", _to + 1)).GetComponent<HeadBoxCtrl>();
                action.Create(
                    new FunctionCB<byte>(from_headBox.HideSheriffCard),
                    new MoveTo(action.transform, 0.5f, to),
                    new FunctionCB<byte>(to_headBox.ShowSheriffCard, 1)
                    );
            }
            action.SetIsDestroy(true);
        }

        /// <summary>
        /// Only the holder's seat is used and _to is ignored. The holder's head-box badge is hidden
        /// first, then the frame list and fade play at that seat's offset spot.
        /// </summary>
        static private void RunDestroySheriff(byte _from, byte _to)
        {
            if (_from == byte.MaxValue) //没有撕警徽的玩家
            {
                return;
            }
            Vector3 from = RoomManager.GetPlayerLocation(_from) + new Vector3(-40, 40);
            GameObject gameObject = CreateGameObject("PrankAnimation/ui_langren_fjtb20.png", from);
            RectTransform rect = gameObject.transform as RectTransform;
            rect.sizeDelta = new Vector2(151, 83);
            SerialAnimation action = gameObject.GetComponent<SerialAnimation>();

            HeadBoxCtrl headBox = RoomManager.RootCanvas.transform.Find(string.Format("Player{0}", _from + 1)).GetComponent<HeadBoxCtrl>();
            action.Create(
                    new FunctionCB<byte>(headBox.HideSheriffCard),
                    new InFrame(action.transform, 0.5f, 10, new List<string> { "PrankAnimation/ui_langren_fjtb20.png", "PrankAnimation/ui_langren_fjtb21.png", "PrankAnimation/ui_langren_fjtb22.png", "PrankAnimation/ui_langren_fjtb23.png" }),
                    new FadeTo(action.transform, 0.4f, 0)
                    );
            action.SetIsDestroy(true);
        }
    }
}
