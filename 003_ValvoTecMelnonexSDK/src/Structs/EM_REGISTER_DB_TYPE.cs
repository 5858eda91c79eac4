/*
 * Register database kinds with explicit values 0 to 6; 0 is UNKNOWN, the value of any field of
 * this type left unset.
 */
namespace ValvoTec.MelnonexSDK.Structs
{
    public enum EM_REGISTER_DB_TYPE
    {
        EM_REGISTER_DB_TYPE_UNKNOWN = 0,
        EM_REGISTER_DB_TYPE_NORMAL = 1,
        EM_REGISTER_DB_TYPE_BLACKLIST = 2,
        EM_REGISTER_DB_TYPE_WHITELIST = 3,
        EM_REGISTER_DB_TYPE_VIP = 4,
        EM_REGISTER_DB_TYPE_STAFF = 5,
        EM_REGISTER_DB_TYPE_LEADER = 6,
    }
}
