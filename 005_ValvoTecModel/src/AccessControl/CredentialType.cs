/*
 * Credential kinds; Unknown is 0, the value an unset field holds, and RemoteControl is 8.
 */
namespace ValvoTec.Model.AccessControl
{
    public enum CredentialType
    {
        Unknown = 0,
        Face = 1,
        Fingerprint = 2,
        Card = 3,
        Password = 4,
        VehicleTag = 5,
        RemoteOpening = 6,
        QRCode = 7,
        RemoteControl = 8,
    }
}
