/*
 * Person feature states 0 to 4; only USEFUL, at 2, differs from FAIL, CALCULATING and UNUSEFUL.
 */
namespace ValvoTec.MelnonexSDK.Structs
{
    public enum EM_PERSON_FEATURE_STATE
    {
        EM_PERSON_FEATURE_UNKNOWN = 0,
        EM_PERSON_FEATURE_FAIL = 1,
        EM_PERSON_FEATURE_USEFUL = 2,
        EM_PERSON_FEATURE_CALCULATING = 3,
        EM_PERSON_FEATURE_UNUSEFUL = 4,
    }
}
