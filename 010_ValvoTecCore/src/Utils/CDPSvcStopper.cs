/*
 * Stops and later restarts the Windows service named CDPSvc while remembering how it was set to
 * start. Stop reads the current start type through WMI, sets the service to Disabled, stops it,
 * and hands back that start type. Start later takes such a value, writes it back and, only for
 * Automatic, starts the service again. Start types are changed through the Win32 service control
 * manager calls declared here. Start and Stop log their failures instead of throwing them.
 */
using NLog;
using System;
using System.ComponentModel;
using System.Management;
using System.Runtime.InteropServices;
using System.ServiceProcess;

namespace ValvoTec.Core.Utils
{
    public class CDPSvcStopper
    {
        /// <summary>
        /// Passed for a field that ChangeServiceConfig should leave as it is; here it keeps the
        /// service type and error control untouched.
        /// </summary>
        private const uint SERVICE_NO_CHANGE = 0xffffffff;

        /// <summary>Required to call the QueryServiceConfig and ChangeServiceConfig methods to query the service configuration.</summary>

        private const UInt32 SERVICE_QUERY_CONFIG = 0x0001;

        /// <summary>Required to call the ChangeServiceConfig or ChangeServiceConfig2 method to change the service configuration.</summary>
        private const UInt32 SERVICE_CHANGE_CONFIG = 0x0002;

        /// <summary>Includes all access rights to the service control manager.</summary>
        private const UInt32 SC_MANAGER_ALL_ACCESS = 0x000F003F;

        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool ChangeServiceConfig(IntPtr hService, uint nServiceType, uint nStartType, uint nErrorControl, string lpBinaryPathName, string lpLoadOrderGroup, IntPtr lpdwTagId, [In] char[] lpDependencies, string lpServiceStartName, string lpPassword, string lpDisplayName);

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern IntPtr OpenService(IntPtr hSCManager, string lpServiceName, UInt32 dwDesiredAccess);

        [DllImport("advapi32.dll", EntryPoint = "OpenSCManagerW", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr OpenSCManager(string machineName, string databaseName, uint dwAccess);

        [DllImport("advapi32.dll")]
        private static extern int CloseServiceHandle(IntPtr hSCObject);

        /// <summary>
        /// Opens the service control manager with full access, then opens the named service with
        /// query and change-config rights. It changes only the start type; every other argument is
        /// null or SERVICE_NO_CHANGE. The cast works because ServiceStartMode values equal the
        /// Win32 start-type codes, e.g. Disabled is 4. Each failed step throws ExternalException.
        /// </summary>
        public void ChangeStartMode(ServiceController service, ServiceStartMode mode)
        {
            var scManagerHandle = OpenSCManager(null, null, SC_MANAGER_ALL_ACCESS);
            if (scManagerHandle == IntPtr.Zero)
            {
                throw new ExternalException("Open Service Manager Error");
            }

            var serviceHandle = OpenService(
            scManagerHandle,
            service.ServiceName,
            SERVICE_QUERY_CONFIG | SERVICE_CHANGE_CONFIG);

            if (serviceHandle == IntPtr.Zero)
            {
                throw new ExternalException("Open Service Error");
            }

            var result = ChangeServiceConfig(
            serviceHandle,
            SERVICE_NO_CHANGE,
            (uint)mode,
            SERVICE_NO_CHANGE,
            null,
            null,
            IntPtr.Zero,
            null,
            null,
            null,
            null);

            if (result == false)
            {
                // Read straight after the failed call, as SetLastError on the import allows, and
                // turned into the system's message text for the exception.
                int nError = Marshal.GetLastWin32Error();
                var win32Exception = new Win32Exception(nError);
                throw new ExternalException("Could not change service start type: "
                + win32Exception.Message);
            }

            CloseServiceHandle(serviceHandle);
            CloseServiceHandle(scManagerHandle);
        }

        private const string serviceName = "CDPSvc";

        /// <summary>
        /// Any failure to query the service, including an invalid name or a missing service, is
        /// logged and reported as not running.
        /// </summary>
        private bool IsRunning()
        {
            try
            {
                using (ServiceController sc = new ServiceController(serviceName))
                {
                    return sc.Status == ServiceControllerStatus.Running;
                }
            }
            catch (System.ArgumentException ae)
            {
                logger.Error(ae, "Service name is invalid.");
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Error searching CDPSvc");
            }
            return false;
        }

        /// <summary>
        /// Returns false without changes when the service already runs. Otherwise it writes
        /// startMode back and, only for Automatic, starts the service and waits up to 10 seconds
        /// for Running; a timeout or other error is logged and gives false. For Manual or Disabled
        /// the mode is set and true is returned with the service left stopped.
        /// </summary>
        public bool Start(ServiceStartMode startMode)
        {
            if (IsRunning())
                return false;

            logger.Warn("CDPSvc isn't running");
            try
            {
                var serviceController = new ServiceController(serviceName);
                ChangeStartMode(serviceController, startMode);
                if (startMode == ServiceStartMode.Automatic)
                {
                    TimeSpan timeout = TimeSpan.FromMilliseconds(10000);

                    serviceController.Start();
                    serviceController.WaitForStatus(ServiceControllerStatus.Running, timeout);
                }

                return true;
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Error starting CDPSvc");
                return false;
            }
        }

        /// <summary>
        /// The start type is captured before anything changes so the caller can pass it to Start
        /// afterwards. Boot is returned as a marker when the start type can't be read or the
        /// service isn't running. The service is disabled before it is stopped. If stopping fails,
        /// the original start type is still returned.
        /// </summary>
        public ServiceStartMode Stop()
        {
            ServiceStartMode initialStartMode;
            try
            {
                var mgmtService = new ManagementObject(new ManagementPath($"Win32_Service.Name='{serviceName}'"));
                initialStartMode = getStarMode(mgmtService.GetPropertyValue("StartMode").ToString());
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Error getting starMode");
                return ServiceStartMode.Boot;
            }

            if (!IsRunning())
                return ServiceStartMode.Boot;

            logger.Warn("CDPSvc is running");
            try
            {
                var serviceController = new ServiceController(serviceName);
                ChangeStartMode(serviceController, ServiceStartMode.Disabled);

                TimeSpan timeout = TimeSpan.FromMilliseconds(10000);

                serviceController.Stop();
                serviceController.WaitForStatus(ServiceControllerStatus.Stopped, timeout);

                return initialStartMode;

            }
            catch (Exception ex)
            {
                logger.Error(ex, "Error stopping CDPSvc");
            }

            return initialStartMode;
        }

        /// <summary>
        /// Maps the WMI StartMode text to the enum, accepting both Auto and Automatic; any other
        /// text, such as Boot or System, becomes Manual.
        /// </summary>
        private ServiceStartMode getStarMode(string startMode)
        {
            switch (startMode)
            {
                case "Manual":
                    return ServiceStartMode.Manual;
                case "Automatic":
                case "Auto":
                    return ServiceStartMode.Automatic;
                case "Disabled":
                    return ServiceStartMode.Disabled;
                default:
                    return ServiceStartMode.Manual;
            }
        }
    }
}
