using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using ValvoTec.Core.Contracts;
using ValvoTec.Core.Enums;
using ValvoTec.Core.ViewModel;

namespace ValvoTec.Service
{
    /// <summary>
    /// Hosts service instances for the other ValvoTec processes of this machine and calls the
    /// unique account instance one of them hosts. Every service contract an instance implements is
    /// served on a named pipe at BaseAddress plus the contract's interface name.
    /// </summary>
    public class ValvoTecConnectionManager : IValvoTecConnectionManager
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        public const string BaseAddress = "net.pipe://localhost/ValvoTec/";

        private readonly List<ServiceHost> _hosts = new List<ServiceHost>();

        public void StartHost<T>(T contextInstance)
        {
            try
            {
                var host = new ServiceHost(contextInstance);
                // A host around an existing instance must serve every call with that instance.
                host.Description.Behaviors.Find<ServiceBehaviorAttribute>().InstanceContextMode = InstanceContextMode.Single;
                foreach (var contract in contextInstance.GetType().GetInterfaces().Where(i => i.IsDefined(typeof(ServiceContractAttribute), false)))
                    host.AddServiceEndpoint(contract, new NetNamedPipeBinding(), BaseAddress + contract.Name);
                host.Open();
                lock (_hosts)
                    _hosts.Add(host);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Failed to host {0}", typeof(T).Name);
            }
        }

        public void UpdateUniqueAccountStatus(UniqueAccountConnectionStatus status, DateTime lastCheckedTime)
        {
            CallUniqueAccount(instance => instance.UpdateInstance(status, lastCheckedTime));
        }

        public void UpdateInstanceInfo() => CallUniqueAccount(instance => instance.GetInstanceInfo());

        /// <summary>
        /// Starts the timed token validation of the hosted unique account instance again.
        /// </summary>
        public void RestoreInstance() => CallUniqueAccount(instance => instance.StartTimedValidation());

        public void CloseHosts()
        {
            lock (_hosts)
            {
                foreach (var host in _hosts)
                {
                    try
                    {
                        host.Close();
                    }
                    catch (Exception ex)
                    {
                        logger.Error(ex, "Failed to close host");
                        host.Abort();
                    }
                }
                _hosts.Clear();
            }
        }

        private void CallUniqueAccount(Action<ILocalUniqueAccountServiceContract> call)
        {
            var factory = new ChannelFactory<ILocalUniqueAccountServiceContract>(new NetNamedPipeBinding(), BaseAddress + nameof(ILocalUniqueAccountServiceContract));
            try
            {
                call(factory.CreateChannel());
                factory.Close();
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Failed to reach the unique account instance");
                factory.Abort();
            }
        }
    }
}
