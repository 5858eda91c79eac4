/*
 * Describes the intelligent-video regions to draw for one port handle. Each region has an alarm
 * type, an enabled flag, a polygon of points and an arrow direction.
 */
namespace ValvoTec.MelnonexSDK
{
    public class IVSRegionDrawingData
    {
        public int PortHandle { get; set; }
        public System.Collections.Generic.List<IVSRegionProperties> Regions { get; set; }

        /// <summary>
        /// Regions starts as an empty list, so callers can add to it without a null check.
        /// </summary>
        public IVSRegionDrawingData()
        {
            Regions = new System.Collections.Generic.List<IVSRegionProperties>();
        }
    }

    public class IVSRegionProperties
    {
        public ValvoTec.Model.Alarms.AlarmType Type { get; set; }
        public bool Enabled { get; set; }
        public System.Collections.Generic.List<System.Drawing.Point> Points { get; set; }
        public ValvoTec.Core.Enums.ArrowDirectionType Direction { get; set; }

        /// <summary>
        /// A new region has no points and points its arrow Right until a caller changes it.
        /// </summary>
        public IVSRegionProperties()
        {
            Points = new System.Collections.Generic.List<System.Drawing.Point>();
            Direction = ValvoTec.Core.Enums.ArrowDirectionType.Right;
        }
    }
}
