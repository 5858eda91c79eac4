/*
 * Event data that reports the automatic registration server's state as a RegisterServerStatus
 * value, which stays settable after construction.
 */
using ValvoTec.Core.Enums;
using System;

namespace ValvoTec.Core.Events
{
    public class AutoRegisterServerStatusArgs : EventArgs
    {
        public RegisterServerStatus RegisterServerStatus { get; set; }    

        public AutoRegisterServerStatusArgs(RegisterServerStatus registerServerStatus)
        {
            RegisterServerStatus = registerServerStatus;
        }
    }
}
