// Part of the stand-in for the Unity engine: Animator (no animations are played).
namespace UnityEngine
{
    public class Animator : Behaviour
    {
        public void SetTrigger(string name) { }
    }
}
