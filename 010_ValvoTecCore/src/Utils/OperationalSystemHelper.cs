using System;
using System.Runtime.InteropServices;

namespace ValvoTec.Core.Utils
{
    [Flags]
    public enum EXECUTION_STATE : uint
    {
        ES_AWAYMODE_REQUIRED = 0x00000040,
        ES_CONTINUOUS = 0x80000000,
        ES_DISPLAY_REQUIRED = 0x00000002,
        ES_SYSTEM_REQUIRED = 0x00000001
    }

    public static class OperationalSystemHelper
    {
        [DllImport("kernel32.dll", EntryPoint = "SetThreadExecutionState", SetLastError = true)]
        private static extern EXECUTION_STATE NativeSetThreadExecutionState(EXECUTION_STATE esFlags);

        /// <summary>
        /// Keeps the system (and display) awake while the caller runs. Returns the previous state,
        /// or 0 where the Windows call is not there (Mono on Linux).
        /// </summary>
        public static EXECUTION_STATE SetThreadExecutionState(EXECUTION_STATE esFlags)
        {
            try
            {
                return NativeSetThreadExecutionState(esFlags);
            }
            catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException)
            {
                return 0;
            }
        }
    }
}
