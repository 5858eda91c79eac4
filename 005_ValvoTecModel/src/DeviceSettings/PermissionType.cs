/*
 * Holds one permission's numeric id, name and enabled flag.
 */
namespace ValvoTec.Model.DeviceSettings
{
    public class PermissionType
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public bool IsEnabled { get; set; }
    }
}
