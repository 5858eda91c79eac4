/*
 * Event data for one face detection on a channel: a timestamp value, the date, the alarm type, and
 * an optional image with its rectangle and center point.
 */
using ValvoTec.Model.Alarms;
using ValvoTec.Model.Devices;
using ValvoTec.Model;
using System;
using System.Drawing;

namespace ValvoTec.Core.Events
{
    public class FaceDetectionEventArgs
    {
        public double PTS { get; set; }
        public long ChannelId { get; set; }
        public DateTime Date { get; set; }
        public AlarmType AlarmType { get; set; }        
        public byte[] ImageBuffer { get; set; }
        public RectangleProperties ImgRect { get; set; }
        public Point Center { get; set; }        

        /// <summary>
        /// Only the first four arguments are required. A Point is a struct, so new Point() is the
        /// only default it can take, and leaving out the image data gives a null buffer, a null
        /// rectangle and a center of (0, 0).
        /// </summary>
        public FaceDetectionEventArgs(double pts, long channelId, DateTime date, AlarmType alarmType, byte[] imageBuffer = null, RectangleProperties imgRect = null, Point center = new Point())
        {
            PTS = pts;
            ChannelId = channelId;
            Date = date;            
            AlarmType = alarmType;            
            ImageBuffer = imageBuffer;
            ImgRect = imgRect;
            Center = center;
        }
    }
}
