/*
 * Holds the black list mode first and the white list mode second.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_LprBlackWhiteListModeAll
    {
        public SDK_LprBlackWhiteListMode stLprBlackListWorkMode;
        public SDK_LprBlackWhiteListMode stLprWhiteListWorkMode;
    }
}
