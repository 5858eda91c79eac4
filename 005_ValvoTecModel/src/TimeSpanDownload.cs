/*
 * Holds a start and an end value as two public, mutable fields.
 */
namespace ValvoTec.Model
{
    public class TimeSpanDownload
    {
        public long Start;
        public long End;
    }
}
