/*
 * Event data carrying the new access control status; only the constructor sets Status.
 */
using ValvoTec.Model.Enums;
using System;

namespace ValvoTec.Core.Events
{
    public class AccessControlStatusChangedArgs : EventArgs
    {
        public AccessControlStatus Status { get; private set; }
        public AccessControlStatusChangedArgs(AccessControlStatus status)
        {
            Status = status;
        }
    }
}
