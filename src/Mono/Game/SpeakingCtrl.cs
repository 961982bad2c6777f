/*
 * While enabled, spawns a new image under this object every half second, and each image expands
 * and fades out, giving a repeating pulse.
 */
using UnityEngine;
using UnityEngine.UI;
using Game.Client.Mono.Widget;

namespace Game.Client.Mono.Game
{
    public class SpeakingCtrl : MonoBehaviour
    {
        private float timer;

        // Update is called once per frame
        void Update()
        {
            timer += Time.deltaTime;
            // The timer resets to 0 instead of subtracting 0.5, so leftover frame time is dropped.
            if (timer > 0.5f)
            {
                timer = 0;
                CreateHalo();
            }
        }

        private void CreateHalo()
        {
            GameObject go = new GameObject("PrankAnimation");
            go.AddComponent<Image>();
            SerialAnimation action = go.AddComponent<SerialAnimation>();
            LoadImage.LoadTexture("Game/ui_langren_piao20.png", go);
            go.layer = gameObject.layer;
            RectTransform rect = go.transform as RectTransform;
            if (rect)
            {
                rect.SetParent(transform);
                rect.localPosition = new Vector3(-10, 13);
                rect.localRotation = Quaternion.identity;
                rect.localScale = new Vector3(0.2f, 0.2f, 1f);
                rect.pivot = new Vector2(0.5f, 0.5f);
            }
            // Each halo starts at 0.2 scale at (-10, 13). ScaleTo toward 1.5 and FadeTo toward 0
            // run together inside ParallelAction, so several halos can overlap.
            action.Create(
                new ParallelAction(
                        new ScaleTo(action.transform, 1.5f, new Vector3(1.5f, 1.5f)),
                        new FadeTo(action.transform, 1.5f, 0)
                    )
                );
            action.SetIsDestroy(true);
        }
    }
}
