/*
 * Link kinds 0 to 3, with PTZ_LINK_NONE as the zero default.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
    public enum PtzLinkTypes
    {
        PTZ_LINK_NONE = 0,
        PTZ_LINK_PRESET = 1,
        PTZ_LINK_TOUR = 2,
        PTZ_LINK_PATTERN = 3,
    }
}
