/*
 * Outcome of an import: a success flag, a wrong-password flag and the alarms rejected as invalid.
 * Both flags start false and the list starts empty, so a result nobody updates reads as failed.
 */
using System.Collections.Generic;
using ValvoTec.Model.Alarms;

namespace ValvoTec.Core.Export
{
    public class ImportResults
    {
        public bool OperationResult { get; set; }
        public bool WrongPassword { get; set; }
        public List<Alarm> InvalidAlarms { get; set; }
        public ImportResults()
        {
            OperationResult = false;
            WrongPassword = false;
            InvalidAlarms = new List<Alarm>();
        }

    }
}
