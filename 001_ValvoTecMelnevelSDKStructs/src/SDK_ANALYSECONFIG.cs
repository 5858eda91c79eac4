/*
 * Holds an enable flag, a module type, an event handler and a rule config, in that order.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_ANALYSECONFIG
    {
        public bool bEnable;
        public int moduleType;
        public SDK_EventHandler hEvent;
        public SDK_RULECONFIG stRuleConfig;
    }
}
