/*
 * Maps a compatibility reply: the minimum version for video devices is kept as a string, beside a
 * maximum page size and a maximum upload list size as ints.
 */
namespace ValvoTec.Model.Guardian.Response
{
    public class ValvotecMinVersionCompatibility
    {
        public string video_devices { get; set; }
    }

    public class Compatibility
    {
        public ValvotecMinVersionCompatibility valvotec_min_version_compatibility { get; set; }
        public int valvotec_api_max_page_size { get; set; }
        public int valvotec_api_upload_max_list_size { get; set; }
    }
}
