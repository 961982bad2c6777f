/*
 * Instantiates dialog prefabs under the scene object named "CanvasDialog", activates the copy and
 * resets its local scale and position. The generic overloads return a component from the new
 * instance.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game.Client.Mono.Public
{
    public class DialogManager : MonoBehaviour
    {

        public static T CreateDialog<T>(T original) where T : MonoBehaviour
        {
            GameObject go = Create(original.gameObject);
            return go.GetComponent<T>();
        }

        public static GameObject CreateDialog(GameObject original)
        {
            return Create(original);
        }

        public static T CreateDialog<T>(GameObject original) where T : MonoBehaviour
        {
            GameObject go = Create(original);
            return go.GetComponent<T>();
        }

        static GameObject Create(Object original)
        {
            // The canvas is looked up by name on every call, and the original has to be a
            // GameObject for the cast to succeed.
            GameObject go = (GameObject)Object.Instantiate(original, GameObject.Find("CanvasDialog").transform);
            go.SetActive(true);
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = Vector3.zero;
            return go;
        }
    }
}
