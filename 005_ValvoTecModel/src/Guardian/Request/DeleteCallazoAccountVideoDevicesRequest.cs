/*
 * Carries an Id and a device_id, both as strings, with no logic.
 */
namespace ValvoTec.Model.Guardian.Request
{
    public class DeleteCallazoAccountVideoDevicesRequest
    {
        public string Id { get; set; }
        public string device_id { get; set; }
    }
}
