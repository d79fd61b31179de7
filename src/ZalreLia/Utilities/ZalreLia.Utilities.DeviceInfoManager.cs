/*
 * Keeps the DeviceInformation that Initialize last set; it is null before the first call.
 */
namespace ZalreLia.Utilities
{
    public static class DeviceInfoManager
    {
        public static DeviceInformation DeviceInfo { get; private set; }

        public static void Initialize(DeviceInformation deviceInformation)
        {
            DeviceInfo = deviceInformation;
        }
    }
}
