/*
 * Maps a paged video device list: a count, next as a string, previous as an untyped object, and a
 * list of Result entries. Data here is the response namespace's own Data class, not the request
 * one. VideoResult wraps a response with an IsSucess flag.
 */
using System.Collections.Generic;

namespace ValvoTec.Model.Guardian.Response
{
    public class Result
    {
        public string device_id { get; set; }
        public string modified_unix { get; set; }
        public string type { get; set; }
        public string serial_number { get; set; }
        public Data data { get; set; }
    }
    public class VideoDevicesResponse
    {
        public int count { get; set; }
        public string next { get; set; }
        public object previous { get; set; }
        public List<Result> results { get; set; }
    }

    public class VideoResult
    {
        public VideoDevicesResponse response { get; set; }

        public bool IsSucess { get; set; }
    }

    public class Error
    {
        public string error { get; set; }
    }
}
