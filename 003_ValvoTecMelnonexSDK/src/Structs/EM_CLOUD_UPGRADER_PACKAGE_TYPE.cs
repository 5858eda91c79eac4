/*
 * Names upgrade package kinds with explicit values 0 to 11, UNKNOWN being 0. The PTZ power, light
 * and heater kinds at 9, 10 and 11 sit apart from plain PTZ at 2, so a test for value 2 alone does
 * not match them.
 */
namespace ValvoTec.MelnonexSDK.Structs
{
    public enum EM_CLOUD_UPGRADER_PACKAGE_TYPE
    {
        EM_CLOUD_UPGRADER_PACKAGE_TYPE_UNKNOWN = 0,
        EM_CLOUD_UPGRADER_PACKAGE_TYPE_ALL = 1,
        EM_CLOUD_UPGRADER_PACKAGE_TYPE_PTZ = 2,
        EM_CLOUD_UPGRADER_PACKAGE_TYPE_WEB = 3,
        EM_CLOUD_UPGRADER_PACKAGE_TYPE_LOGO = 4,
        EM_CLOUD_UPGRADER_PACKAGE_TYPE_CUSTOM = 5,
        EM_CLOUD_UPGRADER_PACKAGE_TYPE_GUI = 6,
        EM_CLOUD_UPGRADER_PACKAGE_TYPE_PD = 7,
        EM_CLOUD_UPGRADER_PACKAGE_TYPE_DATA = 8,
        EM_CLOUD_UPGRADER_PACKAGE_TYPE_PTZ_POWER = 9,
        EM_CLOUD_UPGRADER_PACKAGE_TYPE_PTZ_LIGHT = 10,
        EM_CLOUD_UPGRADER_PACKAGE_TYPE_PTZ_HEATER = 11,
    }
}
