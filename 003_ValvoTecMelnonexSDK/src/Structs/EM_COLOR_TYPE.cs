/*
 * Lists eight colours from RED at 0 to WHITE at 7; MAX has no initializer, so it takes 8 and
 * counts the colours.
 */
namespace ValvoTec.MelnonexSDK.Structs
{
    public enum EM_COLOR_TYPE
    {
        NET_COLOR_TYPE_RED = 0,
        NET_COLOR_TYPE_YELLOW = 1,
        NET_COLOR_TYPE_GREEN = 2,
        NET_COLOR_TYPE_CYAN = 3,
        NET_COLOR_TYPE_BLUE = 4,
        NET_COLOR_TYPE_PURPLE = 5,
        NET_COLOR_TYPE_BLACK = 6,
        NET_COLOR_TYPE_WHITE = 7,
        NET_COLOR_TYPE_MAX ,
    }
}
