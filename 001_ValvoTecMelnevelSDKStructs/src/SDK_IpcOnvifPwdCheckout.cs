/*
 * One bool flag, cEnable, marshaled as a four-byte value by default.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_IpcOnvifPwdCheckout
    {
        public bool cEnable;
    }
}
