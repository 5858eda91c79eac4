/*
 * Key down is 0 and key up 1, by declaration order.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
    public enum SDK_NetKeyBoardState
    {
        SDK_NET_KEYBOARD_KEYDOWN = 0,    // 键按下
        SDK_NET_KEYBOARD_KEYUP           // 键放开
    }

}
