// Part of the stand-in for the Unity engine: Animator. No animation is played; a state's clip raises its event
// (named in the script lists, `enter` for the state entered when the object is enabled) one frame after it starts.
using System.Collections;
using System.Linq;

namespace UnityEngine
{
    public class Animator : MonoBehaviour
    {
        public string[] events = new string[0];

        void OnEnable() { Play("enter"); }

        public void SetTrigger(string name) { Play(name); }

        void Play(string state)
        {
            string e = events.FirstOrDefault(x => x.StartsWith(state + "="));
            if (e != null) StartCoroutine(Raise(e.Substring(state.Length + 1)));
        }

        IEnumerator Raise(string method)
        {
            yield return null;
            SendMessage(method, null, SendMessageOptions.DontRequireReceiver);
        }
    }
}
