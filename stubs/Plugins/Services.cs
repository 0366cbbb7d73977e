// Stand-ins for outside services that don't run here: Firebase (the dependency check answers
// Available; analytics events are logged), AppsFlyer (its calls are logged) and the VoxelBusters
// native share sheet (the share text is printed).
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase
{
    public enum DependencyStatus { Available }

    public static class FirebaseApp
    {
        /// <summary>
        /// Completes at once with Available; the real check can report other statuses when a device
        /// lacks what Firebase needs.
        /// </summary>
        public static Task<DependencyStatus> CheckAndFixDependenciesAsync() => Task.FromResult(DependencyStatus.Available);
    }

    namespace Analytics
    {
        public class Parameter
        {
            internal readonly string text;

            public Parameter(string name, string value) => text = name + "=" + value;
            public Parameter(string name, long value) => text = name + "=" + value;
            public Parameter(string name, double value) => text = name + "=" + value;
        }

        public static class FirebaseAnalytics
        {
            public static void LogEvent(string name, params Parameter[] parameters) =>
                Debug.Log("Firebase event " + name + ": " + string.Join(", ", Array.ConvertAll(parameters, p => p.text)));
        }
    }
}

public static class AppsFlyer
{
    public static void setAppsFlyerKey(string key) => Debug.Log("AppsFlyer key " + key);

    public static void setAppID(string appId) => Debug.Log("AppsFlyer app " + appId);

    public static void init(string key, string callbackObject) => Debug.Log("AppsFlyer init " + callbackObject);
}

namespace VoxelBusters.Utility
{
    public static class EnumExtensions
    {
        public static int GetValue(this Enum value) => Convert.ToInt32(value);
    }
}

namespace VoxelBusters.NativePlugins
{
    public enum eShareResult { CLOSED }

    public class ShareSheet
    {
        public string Text;
    }

    public static class NPBinding
    {
        public static readonly UIService UI = new UIService();
        public static readonly SharingService Sharing = new SharingService();

        public class UIService
        {
            public void SetPopoverPointAtLastTouchPosition() { }
        }

        public class SharingService
        {
            public void ShowView(ShareSheet sheet, Action<eShareResult> onCompletion)
            {
                Debug.Log("Share: " + sheet.Text);
                // The callback runs at once, inside ShowView; the plug-in calls it after the user
                // closes the native sheet.
                onCompletion(eShareResult.CLOSED);
            }
        }
    }
}
