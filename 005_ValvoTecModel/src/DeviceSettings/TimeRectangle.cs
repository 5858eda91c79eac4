namespace ValvoTec.Model.DeviceSettings
{
    public class TimeRectangle
    {
    }
}
