// Stand-in for UnityEngine.XR.XRSettings (Unity XR): whether XR is on and which device was asked for.
namespace UnityEngine.XR
{
    public static class XRSettings
    {
        public static bool enabled;
        public static string loadedDeviceName = "";

        // Called by StandIn.Reset(): XR off, no device.
        internal static void ResetState() { enabled = false; loadedDeviceName = ""; }

        public static void LoadDeviceByName(string deviceName) => loadedDeviceName = deviceName ?? "";
    }
}
