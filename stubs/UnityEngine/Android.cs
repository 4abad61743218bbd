// Stand-in for the Unity engine's Android bridge (AndroidJavaClass, AndroidJavaObject): a pretend device that
// answers the calls that read the device id (Settings.Secure "android_id"), taken from UNITY_DEVICE_ID or a
// fixed default. Any other Java call fails as it would without that class or method.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        internal readonly string className;

        public AndroidJavaObject(string className, params object[] args) { this.className = className; }

        public T Call<T>(string methodName, params object[] args) =>
            className == "android.app.Activity" && methodName == "getContentResolver"
                ? (T)(object)new AndroidJavaObject("android.content.ContentResolver") : Fail<T>(methodName);

        public T GetStatic<T>(string fieldName) =>
            className == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity"
                ? (T)(object)new AndroidJavaObject("android.app.Activity") : Fail<T>(fieldName);

        public T CallStatic<T>(string methodName, params object[] args)
        {
            if (className == "android.provider.Settings$Secure" && methodName == "getString" && args.Length == 2
                && (args[0] as AndroidJavaObject)?.className == "android.content.ContentResolver" && (string)args[1] == "android_id")
            {
                var id = Environment.GetEnvironmentVariable("UNITY_DEVICE_ID");
                return (T)(object)(string.IsNullOrEmpty(id) ? "5f3c2a1b9d8e7f60" : id);
            }
            return Fail<T>(methodName);
        }

        T Fail<T>(string member) => throw new InvalidOperationException($"java: {className}.{member} is not available on this device");

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
