namespace ValvoTec.Model.Alarms
{
    /// <summary>
    /// Mail server settings that an e-mail can be sent with instead of the system's. No caller
    /// reads a member of it yet.
    /// </summary>
    public class EmailSettings
    {
    }
}
