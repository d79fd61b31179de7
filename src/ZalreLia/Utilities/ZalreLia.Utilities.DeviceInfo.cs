/*
 * Exposes the Android device-info implementation under the DeviceInfo name.
 */
namespace ZalreLia.Utilities
{
	public class DeviceInfo : DeviceInfoAndroid
    {
	}
}
