/*
 * Fades a UI Image's alpha toward a target value over a set time, one step per update call, as one
 * MyAnimation in a sequence.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game.Client.Mono.Widget
{
    public class FadeTo : MyAnimation
    {
        float Speed = -1;
        float Alpha = 1;
        public FadeTo ( Transform target , float time , float alpha )
        {
            // Without an Image the animation is marked finished at once and Target stays unset.
            if ( target.GetComponent<Image>() == null )
            {
                IsEnd = true;
                return;
            }
            Target = target;
            SetTime ( time );
            Alpha = alpha;
        }

        public override void update ()
        {
            // With time at zero or below nothing happens and IsEnd is left as it was.
            if ( mTime > 0 )
            {
                if ( !IsInit )
                {
                    // The rate comes from the alpha at the first update. Example: 1 to 0 over 0.5
                    // seconds gives Speed -2, about -0.033 per frame at 60 fps.
                    Speed = (Alpha - Target.GetComponent<Image> ().color.a) / mTime;
                    IsInit = true;
                }
                Target.GetComponent<Image> ().color += new Color ( 0 , 0 , 0 , Speed * Time.deltaTime );
                mTime -= Time.deltaTime;
                // The last step can overshoot, so alpha is set exactly to the target before
                // ending.
                if ( mTime <= 0 )
                {
                    Color color = Target.GetComponent<Image>().color;
                    color.a = Alpha;
                    Target.GetComponent<Image>().color = color;
                    IsEnd = true;
                }
            }
        }

        public override void InitAnimation ()
        {
            base.InitAnimation ();
            Speed = -1;
        }
    }
} //namespace end
