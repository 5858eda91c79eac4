/*
 * Picture format codes: 0 for BMP, 1 for JPG.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
    public enum PICTURE_FILE_TYPE
    {
        PICTURE_FILE_BMP = 0,
        PICTURE_FILE_JPG = 1,
    }
}
