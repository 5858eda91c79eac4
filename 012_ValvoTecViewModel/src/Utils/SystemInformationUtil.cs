/*
 * Reports whether the running system is one specific Windows version, read from
 * Environment.OSVersion, and whether the current Windows identity is owned by the built-in
 * Administrators group.
 */
using System;
using System.Security.Principal;

namespace ValvoTec.ViewModel.Utils
{
    public class SystemInformationUtil
    {
        /// <summary>
        /// True only when GetOsVersion returns a non-empty string.
        /// </summary>
        public bool Os => !string.IsNullOrEmpty(GetOsVersion());

        public bool Owner => WindowsIdentity.GetCurrent().Owner.IsWellKnown(WellKnownSidType.BuiltinAdministratorsSid);
        public bool IsWin7 { get {
            if (!string.IsNullOrEmpty(GetOsVersion()))
            {
                if (WindowsIdentity.GetCurrent().Owner.IsWellKnown(WellKnownSidType.BuiltinAdministratorsSid))
                {
                    return true;
                }
                return false;
            }
            return true;
        }
        }

        public string GetOsVersion()
        {
            var v = Environment.OSVersion.Platform;
            var x = Environment.OSVersion.Version;
            // A version with major 6 and minor 1 returns the Win7 resource string; every other
            // version returns null.
            if (x.Major == 6 && x.Minor == 1)
            {
                return StringResources.Win7;

            }
            return null;
        }
    }
}
