namespace ValvoTec.Model.LiveEvents
{
    public class LiveEventsDescription
    {
    }
}
