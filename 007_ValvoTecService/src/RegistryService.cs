using Microsoft.Win32;
using NLog;
using System;
using ValvoTec.Core.Service;

namespace ValvoTec.Service
{
    /// <summary>
    /// Reads values of the application's key, HKLM\SOFTWARE\Callazo\ValvoTec.
    /// </summary>
    public class RegistryService : IRegistryService
    {
        private static Logger _logger = LogManager.GetCurrentClassLogger();
        private const string ApplicationKey = @"SOFTWARE\Callazo\ValvoTec";

        /// <summary>
        /// Null when the key or the value is missing or cannot be read.
        /// </summary>
        public object GetHKLMValue(string value)
        {
            try
            {
                using (var key = Registry.LocalMachine.OpenSubKey(ApplicationKey))
                {
                    return key?.GetValue(value);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Error reading registry value {0}", value);
                return null;
            }
        }
    }
}
