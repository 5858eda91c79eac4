/*
 * Two play parameter codes, 0 and 1, with PLAY_PARAM_OrgRate as the zero default.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
    public enum PLAY_PARAM_TYPE
    {
        PLAY_PARAM_OrgRate = 0,
        PLAY_PARAM_Render = 1,
    }
}
