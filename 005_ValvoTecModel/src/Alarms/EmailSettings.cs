namespace ValvoTec.Model.Alarms
{
    public class EmailSettings
    {
    }
}
