using NetSDKCS;
namespace ValvoTec.MelnonexSDK.Structs
{
    public struct NET_EXALARMCHANNELS
    {
        public uint dwSize;
        public int nExAlarmInCount;
        public int nExAlarmOutCount;
    }
}
