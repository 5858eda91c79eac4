/*
 * Two event data types: one for a face recognition result with ids, time, alarm type and three
 * picture byte arrays, and one with a flag telling whether any grid is selected.
 */
using ValvoTec.Model.Alarms;
using ValvoTec.Model;
using System;

namespace ValvoTec.Core.Events
{
    /// <summary>
    /// There is no constructor, so the strings and picture arrays stay null until a caller assigns
    /// them.
    /// </summary>
    public class FaceRecognitionEventArgs
    {
        public string nEventId { get; set; }
        public long ChannelId { get; set; }
        public DateTime Date { get; set; }
        public AlarmType AlarmType { get; set; }        
        public ValvoTec.Model.FaceRecognition.FaceRecognitionEvent FaceRecognitionEvent { get; set; }       
        public byte[] GlobalPictureBArray { get; set; }
        public byte[] DetectedObjectPictureBArray { get; set; }        
        public byte[] PersonPictureBArray { get; set; }        
    }
    public class GridSelectionEventArgs : EventArgs
    {        
        public bool AnyGridSelected;
    }       
}
