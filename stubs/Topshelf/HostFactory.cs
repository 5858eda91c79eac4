// Stands in for Topshelf's HostFactory and configurators: a host that runs one service in the console until Ctrl+C or SIGTERM; install and uninstall need Windows.
using System;
using System.Linq;
using System.Threading;

namespace Topshelf
{
    public static class HostFactory
    {
        public static Host New(Action<HostConfigurator> configure)
        {
            var configurator = new HostConfigurator();
            configure(configurator);
            return new Host(configurator);
        }
    }

    public class HostConfigurator
    {
        internal string ServiceName, DisplayName, Description;
        internal ServiceConfigurator HostedService;
        internal Action<Exception> ExceptionHandler = e => { };

        public void SetDisplayName(string name) => DisplayName = name;
        public void SetServiceName(string name) => ServiceName = name;
        public void SetDescription(string description) => Description = description;
        public void OnException(Action<Exception> handler) => ExceptionHandler = handler;

        /// <summary>Start mode and recovery belong to the Windows service manager; the console has neither.</summary>
        public void StartAutomatically() { }
        public void EnableServiceRecovery(Action<ServiceRecoveryConfigurator> configure) => configure(new ServiceRecoveryConfigurator());

        public void Service<T>(Action<ServiceConfigurator<T>> configure) where T : class
        {
            var service = new ServiceConfigurator<T>();
            configure(service);
            HostedService = service;
        }
    }

    public class ServiceRecoveryConfigurator
    {
        public void RestartService(int delayInMinutes) { }
        public void SetResetPeriod(int days) { }
    }

    public abstract class ServiceConfigurator
    {
        internal abstract void Start();
        internal abstract void Stop();
    }

    public class ServiceConfigurator<T> : ServiceConfigurator where T : class
    {
        private Func<T> _factory;
        private Action<T> _started = s => { }, _stopped = s => { };
        private T _service;

        public void ConstructUsing(Func<T> factory) => _factory = factory;
        public void WhenStarted(Action<T> started) => _started = started;
        public void WhenStopped(Action<T> stopped) => _stopped = stopped;

        internal override void Start() => _started(_service = _factory());
        internal override void Stop() => _stopped(_service);
    }

    public class Host
    {
        private readonly HostConfigurator _config;

        internal Host(HostConfigurator config)
        {
            _config = config;
        }

        /// <summary>
        /// Starts the service, waits for Ctrl+C or SIGTERM, stops it and ends the process: exit code
        /// 0, or 1 when starting or stopping threw (the exception goes to OnException). A verb that
        /// needs Windows returns 1.
        /// </summary>
        public int Run()
        {
            var verb = Environment.GetCommandLineArgs().Skip(1).FirstOrDefault()?.ToLowerInvariant();
            if (verb == "install" || verb == "uninstall")
            {
                Console.Error.WriteLine("{0}: '{1}' registers a Windows service and needs Windows; without a verb the service runs in this console.", _config.ServiceName, verb);
                return 1;
            }

            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            WaitForSigterm(stop);
            var exitCode = 0;
            try
            {
                _config.HostedService.Start();
                Console.WriteLine("{0} started; Ctrl+C stops it.", _config.DisplayName ?? _config.ServiceName);
                stop.WaitOne();
                Console.WriteLine("{0} stopping.", _config.DisplayName ?? _config.ServiceName);
                _config.HostedService.Stop();
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
                _config.ExceptionHandler(ex);
                exitCode = 1;
            }
            // The process ends with the service, as under a service manager: a thread the service
            // leaves blocked (a device adapter's task queue) would keep Mono from exiting.
            Environment.Exit(exitCode);
            return exitCode;
        }

        private static void WaitForSigterm(ManualResetEvent stop)
        {
            if (Environment.OSVersion.Platform != PlatformID.Unix)
            {
                return;
            }
            var signal = new Mono.Unix.UnixSignal(Mono.Unix.Native.Signum.SIGTERM);
            new Thread(() => { signal.WaitOne(); stop.Set(); }) { IsBackground = true }.Start();
        }
    }
}
