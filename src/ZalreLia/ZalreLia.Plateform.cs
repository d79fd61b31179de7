/*
 * Names the platforms a DeviceInformation reports; Android is the only one.
 */
namespace ZalreLia
{
    public enum Plateform
    {
        ANDROID
    }
}
