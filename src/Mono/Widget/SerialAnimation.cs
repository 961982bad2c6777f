/*
 * Plays a list of MyAnimation steps one after another, calling update on the current step from
 * Update until its IsEnd turns true. Create loads the steps and clears both end flags, so
 * SetIsPool or SetIsDestroy must come after it. At the end of the list the sequence restarts with
 * every step reset through InitAnimation, or, if destroy is set, removes its GameObject; with
 * neither it stays idle.
 */
using UnityEngine;
using System.Collections;
using Game.Client.Mono.Widget;
using System.Collections.Generic;

namespace Game.Client.Mono.Widget
{
    public class SerialAnimation : MonoBehaviour
    {
        List<MyAnimation> ActionList = new List<MyAnimation>();
        bool IsDestroy = false;
        bool IsPool = false;
        int _index = 0;
        float mTime = 0;

        void Start()
        {

        }

        void Update()
        {
            if (_index < ActionList.Count)
            {
                // When a step ends, the next one is updated in the same frame.
                if (ActionList[_index].IsEnd)
                {
                    _index++;
                    if (ActionList.Count == _index)
                    {
                        if (IsPool)
                        {
                            _index = 0;
                            foreach (MyAnimation animation in ActionList)
                            {
                                animation.InitAnimation();
                            }
                        }
                        else
                        {
                            if (IsDestroy)
                            {
                                Destroy(this.gameObject);
                            }
                            // The index now equals the count, so later frames take the else branch
                            // and still destroy if SetIsDestroy(true) is called afterwards.
                            return;
                        }
                    }
                }
                ActionList[_index].update();
            }
            else
            {
                // Also reached every frame when the list is empty.
                if (IsDestroy)
                {
                    Destroy(this.gameObject);
                }
            }
        }

        public void Create(params MyAnimation[] args)
        {
			ActionList.Clear();
            IsDestroy = false;
            IsPool = false;
            _index = 0;
            foreach (MyAnimation animation in args)
            {
                ActionList.Add(animation);
				// mTime is not reset here, so repeated Create calls add to the earlier total.
				mTime += animation.mTime;
            }
        }

		IEnumerator DestroyTime(float Time)
		{
			yield return new WaitForSeconds(Time);
			// Waits the given seconds, then destroys after a further delay of the summed mTime.
			Destroy ( this.gameObject , mTime );
		}

        public void SetIsPool(bool flag)
        {
            IsPool = flag;
            // Looping and destroying exclude each other: turning one on clears the other.
            if (flag == true)
            {
                IsDestroy = false;
            }
        }

        public void SetIsDestroy(bool flag)
        {
            IsDestroy = flag;
            if (flag == true)
            {
                IsPool = false;
            }
        }
    }
}
