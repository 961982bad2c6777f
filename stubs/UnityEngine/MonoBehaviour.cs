// Part of the stand-in for the Unity engine: MonoBehaviour, the base of the scripts (lifecycle state, coroutines, Invoke).
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, live, started;

        // Awake the first time the object is active; OnEnable/OnDisable as the script becomes live or not.
        internal void Refresh()
        {
            if (destroyed) return;
            if (!awoken && gameObject.activeInHierarchy)
            {
                awoken = true;
                Player.scripts.Add(this);
                Player.Call(this, "Awake");
            }
            bool active = gameObject.activeInHierarchy;
            bool want = awoken && active && isEnabled && !destroyed;
            if (want && !live) { live = true; Player.Call(this, "OnEnable"); }
            else if (!want && live) { live = false; Player.Call(this, "OnDisable"); }
            if (!active) StopAllCoroutines();
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine);
            Player.coroutines.Add(c);
            c.Step();
            return c;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in Player.coroutines) if (ReferenceEquals(c.owner, this)) c.done = true;
        }

        public void Invoke(string methodName, float time) => Player.invokes.Add(new Player.Invocation(this, methodName, Time.time + time, 0));
        public void InvokeRepeating(string methodName, float time, float repeatRate)
            => Player.invokes.Add(new Player.Invocation(this, methodName, Time.time + time, repeatRate));
        public void CancelInvoke(string methodName) => Player.invokes.RemoveAll(i => ReferenceEquals(i.target, this) && i.method == methodName);

        public static void print(object message) => Debug.Log(message);
    }
}
