/*
 * Encryption method choices: None 0, StartTls 1, Ssl 2.
 */
namespace ValvoTec.Model.DeviceSettings.Enums
{
    public enum CryptographyMethodType
    {
        None = 0,
        StartTls = 1,
        Ssl = 2
    }
}
