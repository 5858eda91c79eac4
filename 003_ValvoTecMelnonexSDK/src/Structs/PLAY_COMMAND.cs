/*
 * Commands that PlaySDKClass.PlayControl dispatches on; each overload runs only the ones that
 * match its arguments.
 */
using NetSDKCS;
namespace ValvoTec.MelnonexSDK.Structs
{
    public enum PLAY_COMMAND
    {
        CloseStream,
        GetColor,
        InputData,
        OpenStream,
        ReleasePort,
        SetColor,
        Start,
        Stop,
    }
}
