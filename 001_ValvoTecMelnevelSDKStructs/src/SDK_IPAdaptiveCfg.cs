/*
 * A single bool switch, marshaled as four bytes, for IP adaptive mode.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
    /// <summary>
    /// ip自适应
    /// </summary>
    public struct SDK_IPAdaptiveCfg
    {
        public bool bIPAdaptive;
    }
}
