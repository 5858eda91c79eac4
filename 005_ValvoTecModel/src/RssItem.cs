namespace ValvoTec.Model
{
    public class RssItem
    {
    }
}
