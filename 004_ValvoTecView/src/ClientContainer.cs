using Autofac;
using System;
using System.Linq;
using System.Reflection;
using ValvoTec.Core;
using ValvoTec.Core.Logging;
using ValvoTec.Core.Persistence;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;
using ValvoTec.Model.Devices;
using ValvoTec.Persistence;
using ValvoTec.Service;

namespace ValvoTec.View
{
    /// <summary>
    /// The client's container, on the model of the recording service's: the services of 007 and the view
    /// models of 012, each by its interfaces and found by scanning (a new one is picked up without an
    /// entry here), then the registrations that need more than that. No WPF type is on this path; the
    /// caller adds the IViewManager (the App the real ViewManager).
    /// </summary>
    public static class ClientContainer
    {
        public static ContainerBuilder CreateBuilder()
        {
            var builder = new ContainerBuilder();

            builder.RegisterAssemblyTypes(typeof(DeviceService).Assembly)
                .Where(t => t.Namespace == typeof(DeviceService).Namespace && ImplementsContract(t))
                .AsImplementedInterfaces().InstancePerDependency();

            var viewModels = typeof(ViewModel.ViewModelBase).Assembly;
            builder.RegisterAssemblyTypes(viewModels)
                .Where(ImplementsContract)
                .AsSelf().AsImplementedInterfaces().InstancePerDependency();
            foreach (var generic in LoadableTypes(viewModels).Where(t => t.IsGenericTypeDefinition && !t.IsAbstract && ImplementsContract(t)))
            {
                var registration = builder.RegisterGeneric(generic).AsSelf().InstancePerDependency();
                foreach (var service in generic.GetInterfaces().Where(i => i.IsGenericType && i.ContainsGenericParameters))
                {
                    registration.As(service.GetGenericTypeDefinition());
                }
            }

            // Kept for the client's lifetime, as the events and sessions they hold are the client's.
            builder.RegisterType<CallazoUniqueAccountService>().As<ICallazoUniqueAccountService>().SingleInstance();
            // One for the client, so that a group changed in one screen reaches the trees of the others.
            builder.RegisterType<DeviceGroupService>().As<IDeviceGroupService>().SingleInstance();
            builder.RegisterType<GuardianService>().As<IGuardianService>().SingleInstance();
            builder.RegisterType<LocalRecordingService>().As<ILocalRecordingService>().SingleInstance();
            builder.RegisterType<ValvoTecConnectionManager>().As<IValvoTecConnectionManager>().SingleInstance();
            builder.RegisterType<LogLevelManager>().As<ILogLevelManager>().SingleInstance();
            builder.RegisterType<MapService>().As<IMapService>().SingleInstance();
            builder.RegisterType<AlarmManager>().As<IAlarmManager>().SingleInstance();
            builder.RegisterType<LPRService>().As<ILPRService>().SingleInstance();
            builder.RegisterType<AccessControlService>().As<IAccessControlService>().SingleInstance();
            builder.RegisterType<LiveEventManagerService>().As<ILiveEventManagerService>().SingleInstance();
            builder.RegisterType<BackgroundEventManager>().As<IBackgroundEventManager>().SingleInstance();

            builder.RegisterType<MelnonexSDK.MelnonexAdapter>().Keyed<ICameraSDK>(ManufacturerType.Melnonex).SingleInstance();
            builder.RegisterType<MelnonexSDK.MessageAdapter>().Keyed<IMessageAdapter>(ManufacturerType.Melnonex).SingleInstance();
            builder.RegisterType<MelnevelSDK.MelnevelAdapter>().Keyed<ICameraSDK>(ManufacturerType.Melnevel).SingleInstance();
            builder.RegisterType<MelnevelSDK.MelnevelMessageAdapter>().Keyed<IMessageAdapter>(ManufacturerType.Melnevel).SingleInstance();
            builder.RegisterType<P2PSDK.VVEyeAdapter>().As<IP2PSDK>().SingleInstance();
            // Each context is disposed by whoever asked for it, not by the container: the container
            // would hold them all for its lifetime and, at its end, close one under a query another
            // thread is still running, whose connection then kept the database locked.
            builder.RegisterType<DatabaseContext>().AsSelf().InstancePerDependency().ExternallyOwned();
            // One settings row for the whole client: the settings service and the view models that
            // save the settings (IDbContext) share one context.
            builder.RegisterType<DatabaseContext>().As<IDbContext>().SingleInstance();
            builder.Register(c => new SystemSettingsService((DatabaseContext)c.Resolve<IDbContext>())).As<ISystemSettingsService>().SingleInstance();
            return builder;
        }

        /// <summary>
        /// The types of an assembly that load here (not those over a library this machine lacks).
        /// </summary>
        private static Type[] LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                return ex.Types.Where(t => t != null).ToArray();
            }
        }

        /// <summary>
        /// A class that implements one of the interfaces of 010 (ValvoTec.Core and below).
        /// </summary>
        private static bool ImplementsContract(Type type)
        {
            return type.IsClass && !type.IsAbstract && type.GetInterfaces().Any(i => i.Namespace != null && i.Namespace.StartsWith("ValvoTec.Core"));
        }
    }
}
