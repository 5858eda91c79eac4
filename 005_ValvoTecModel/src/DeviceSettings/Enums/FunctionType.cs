/*
 * Function modes with implicit values, Console 0 through PTZMatrix 4.
 */
namespace ValvoTec.Model.DeviceSettings.Enums
{
    public enum FunctionType
    {
        Console,
        Keyboard,
        Adapter,
        KeyboardIP,
        PTZMatrix
    }
}
