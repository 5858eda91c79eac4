/*
 * Entry point that prepares the shared data directory, registers all services in an Autofac
 * container, and runs WindowsService as a Topshelf Windows service. The data directory is created
 * and opened to the Everyone group before anything is resolved. The same container is then handed
 * to WindowsService.Start. Registration lifetimes matter here: LocalRecordingService, DriveScanner
 * and the job factory live as long as the process, while device, settings and database types are
 * rebuilt on every resolution.
 */
using System;
using System.Linq;
using System.ServiceProcess;
using System.Data.Entity;
using ValvoTec.Persistence;
using Topshelf;
using System.ServiceModel.Configuration;
using System.ServiceModel;
using ValvoTec.Service;
using Autofac;
using Topshelf.Autofac;
using Quartz.Spi;
using Quartz;
using ValvoTec.Core.Service;
using NLog;
using System.IO;
using ValvoTec.P2PSDK;
using System.Security.Principal;
using System.Security.AccessControl;
using ValvoTec.Core.Utils;
using ValvoTec.Model.Devices;
using ValvoTec.Core;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using ValvoTec.Core.ViewModel;
using System.Net.Sockets;
using ValvoTec.Core.Logging;

namespace ValvoTec.LocalRecording
{
    static class Program
    {

        /// <summary>
        /// Assigned at the start of Main, before any code that logs.
        /// </summary>
        private static Logger _logger = null;

        /// <summary>
        /// Ponto de entrada principal para o aplicativo.
        /// </summary>
        public static void Main(string[] args)
        {

            // Asks Windows to keep the system and display awake; ES_CONTINUOUS keeps the request
            // in force for this thread until it is changed.
            var result = OperationalSystemHelper.SetThreadExecutionState(
                (EXECUTION_STATE.ES_CONTINUOUS) |
                (EXECUTION_STATE.ES_DISPLAY_REQUIRED)
            );
            _logger = LogManager.GetCurrentClassLogger();
            // Sets the data directory to a custom path.

            string dataDirectoryPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Callazo", "ValvoTec");
            // Sets the value that "|DataDirectory|" placeholders in connection strings resolve to,
            // pointing them at the shared common application data folder.
            AppDomain.CurrentDomain.SetData("DataDirectory", dataDirectoryPath);

            // Any failure here, such as lacking rights to change the ACL, is only logged, and
            // startup continues with whatever access the folder already has.
            try
            {
                // Creates dir if needed.
                Directory.CreateDirectory(dataDirectoryPath);

                // Gets security information adding an ACE to SID "S-1-1-0" (Everyone).
                DirectoryInfo dirInfo = new DirectoryInfo(dataDirectoryPath);
                DirectorySecurity dirSec = dirInfo.GetAccessControl();
                SecurityIdentifier sid = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
                // Grants Everyone read, write, delete and execute rights, but not permission or
                // ownership changes. The inherit flags make new files and subfolders pick up the
                // rule.
                dirSec.AddAccessRule(new FileSystemAccessRule(
                    sid, // this where we inform the needed permissions
                    FileSystemRights.ReadData | FileSystemRights.WriteData | FileSystemRights.AppendData | FileSystemRights.ReadExtendedAttributes | FileSystemRights.WriteExtendedAttributes | FileSystemRights.ExecuteFile | FileSystemRights.ReadAttributes | FileSystemRights.WriteAttributes | FileSystemRights.Delete | FileSystemRights.ReadPermissions | FileSystemRights.Synchronize,
                    InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, // We want so all new objects inherit this ACE
                    PropagationFlags.None,
                    AccessControlType.Allow // and this is so we allow this ACE to the Everyone group
                ));
                // Sets security information
                dirInfo.SetAccessControl(dirSec);

                // We need again setting fhe data directory to take effect
                AppDomain.CurrentDomain.SetData("DataDirectory", dataDirectoryPath);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Error accessing dataDirectoryPath: {0}", ex.Message);
            }


            var builder = new ContainerBuilder();

            //Instances are kept at windowservice lifetime
            builder.RegisterType<WindowsService>().SingleInstance();
            builder.RegisterType<DriveScanner>().SingleInstance();

            // One job factory serves the scheduler, holding the singleton LocalRecordingService
            // that every CleanupJob and LocalRecordingJob receives.
            builder.RegisterType<LocalRecordingJobFactory>().As<IJobFactory>().SingleInstance();

            builder.RegisterType<LocalRecordingService>().As<ILocalRecordingService>().SingleInstance();
            // A per-dependency lifetime gives a new instance on each resolution, so each recording
            // job gets its own services through the job factory's Func delegates.
            builder.RegisterType<SystemSettingsService>().As<ISystemSettingsService>().InstancePerDependency();

            builder.RegisterType<DeviceService>().As<IDeviceService>().InstancePerDependency();
            builder.RegisterType<WCFServiceWrapper>().InstancePerDependency();
            // Camera SDK and message adapters are keyed by ManufacturerType, so consumers pick the
            // adapter for a device's manufacturer by key.
            builder.RegisterType<ValvoTec.MelnonexSDK.MelnonexAdapter>().Keyed<ICameraSDK>(ManufacturerType.Melnonex).SingleInstance();
            builder.RegisterType<ValvoTec.MelnonexSDK.MessageAdapter>().Keyed<IMessageAdapter>(ManufacturerType.Melnonex).SingleInstance();
            builder.RegisterType<ValvoTecConnectionManager>().As<IValvoTecConnectionManager>().SingleInstance();

            builder.RegisterType<MelnevelSDK.MelnevelAdapter>().Keyed<ICameraSDK>(ManufacturerType.Melnevel).SingleInstance();
            builder.RegisterType<MelnevelSDK.MelnevelMessageAdapter>().Keyed<IMessageAdapter>(ManufacturerType.Melnevel).SingleInstance();
            builder.RegisterType<VVEyeAdapter>().As<IP2PSDK>().SingleInstance();
            // A new DatabaseContext is created per resolution, so contexts are not shared between
            // services.
            builder.RegisterType<DatabaseContext>().AsSelf().InstancePerDependency();
            builder.RegisterType<TelemetryReportService>().As<ITelemetryReportService>().InstancePerLifetimeScope();
            builder.RegisterType<ReportIntegrationService>().As<IReportIntegrationService>().InstancePerLifetimeScope();
            builder.RegisterType<IBCloudReportService>().As<IIBCloudReportService>().InstancePerLifetimeScope();
            // Registrations without a lifetime call fall back to Autofac's default of a new
            // instance per dependency.
            builder.RegisterType<RegistryService>().As<IRegistryService>();
            builder.RegisterType<GuardianService>().As<IGuardianService>();
            builder.RegisterType<CallazoUniqueAccountService>().As<ICallazoUniqueAccountService>().SingleInstance();
            builder.RegisterType<AccessControlService>().As<IAccessControlService>();

            // Gerenciamento de níveis de log em runtime
            builder.RegisterType<LogLevelManager>().As<ILogLevelManager>().SingleInstance();

            // Built once. Topshelf uses this container to construct WindowsService, and the same
            // container is passed to its Start.
            var container = builder.Build();

            // Starts analytics and crash reporting before the host is created, so the events and
            // crashes that follow are captured.
            AppCenter.Start("YOUR_APPCENTER_SECRET", typeof(Analytics), typeof(Crashes));

            var host = Topshelf.HostFactory.New(c =>
            {
                c.SetDisplayName("SIM Next Local Recording Service");
                c.SetServiceName("ValvoTecLocalRecording");
                c.SetDescription("Run scheduled local recordings");
                // Lets ConstructUsingAutofacContainer below resolve WindowsService from this
                // container.
                c.UseAutofacContainer(container);

                c.Service<WindowsService>(s =>
                {
                    // using Topshelf.Autofac package
                    // will construct instance from Autofac container
                    s.ConstructUsingAutofacContainer();
                    s.WhenStarted(service =>
                    {
                        service.Start(container);
                    });
                    s.WhenStopped(service =>
                    {
                        try
                        {
                            // Exceptions from Stop are printed and rethrown, so Topshelf still
                            // sees the stop as failed.
                            service.Stop();
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(ex);
                            throw;
                        }
                    });
                });

                c.OnException(e =>
                {
                    // Logs exceptions that Topshelf reports from the host.
                    _logger.Error(e);
                });

                c.StartAutomatically();
                // Recovery actions apply in order to the first, second and later failures, and the
                // failure count resets after the reset period.
                c.EnableServiceRecovery(r =>
                {
                    r.RestartService(1); // restart the service after 1 seconds
                    r.RestartService(2); // restart the service after 2 seconds
                    r.RestartService(3); // restart the service after 3 seconds
                    r.SetResetPeriod(1); // set the reset interval to one day
                });
            });
            // Recorded once the host is configured and before Run blocks; Run also handles the
            // install and uninstall command lines shown below.
            Analytics.TrackEvent("Start Local Recording Service [daemon]");

            // Will register itself as a service.
            // Ex: valvoteclocalrecording.exe install --instance:"ValvoTec Local Recording Instance" --displayname:"ValvoTec Local Recording Service" --servicename:"ValvoTecLocalRecordingS2"
            // Ex: valvoteclocalrecording.exe install --instance:"ValvoTec Local Recording Instance 1" --displayname:"ValvoTec Local Recording Service 1" --servicename:"ValvoTecLocalRecording1" start

            // Will remove itself as a service.
            // Ex: valvoteclocalrecording.exe uninstall --instance:"ValvoTec Local Recording Instance" --displayname:"ValvoTec Local Recording Service" --servicename:"ValvoTecLocalRecording1" stop
            host.Run();

        }
    }
}
