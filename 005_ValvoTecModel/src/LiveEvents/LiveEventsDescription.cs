namespace ValvoTec.Model.LiveEvents
{
    /// <summary>
    /// An entry of the live events list of the visualization window. No caller reads a member of it
    /// yet.
    /// </summary>
    public class LiveEventsDescription
    {
    }
}
