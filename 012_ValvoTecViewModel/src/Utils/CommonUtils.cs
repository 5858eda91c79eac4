using System.Collections.Generic;
using ValvoTec.Model;

namespace ValvoTec.ViewModel
{
    /// <summary>
    /// Helpers the view models share.
    /// </summary>
    public static class CommonUtils
    {
        /// <summary>
        /// The record file types of the timeline filters that are on.
        /// </summary>
        public static List<RecordFileType> GetSelectedValues(bool normal, bool motion, bool alarm, bool picture)
        {
            var types = new List<RecordFileType>();
            if (normal) types.Add(RecordFileType.Regular);
            if (motion) types.Add(RecordFileType.Detect);
            if (alarm) types.Add(RecordFileType.Alarm);
            if (picture) types.Add(RecordFileType.Picture);
            return types;
        }
    }
}
