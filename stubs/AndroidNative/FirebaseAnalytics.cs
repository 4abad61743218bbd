// Stand-in for the Android Native plugin's SA.AndroidNative.Firebase.Analytics: there is no
// analytics service here, so it does nothing.
namespace SA.AndroidNative.Firebase
{
    public static class Analytics
    {
        public static void Init() { }

        public static void SetEnabled(bool enabled) { }
    }
}
