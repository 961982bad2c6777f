// Part of the stand-in for the Unity engine: UnityEngine.Analytics (prints each event).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public enum Gender { Male, Female }

    public static class Analytics
    {
        /// <summary>
        /// Only prints; Unity's sends the event and returns an AnalyticsResult.
        /// </summary>
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData) =>
            Debug.Log("Analytics: " + customEventName + " " + string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value)));
        public static void SetUserId(string id) => Debug.Log("Analytics: user " + id);
        public static void SetUserGender(Gender gender) => Debug.Log("Analytics: gender " + gender);
    }
}
