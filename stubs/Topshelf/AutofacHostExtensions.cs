// Stands in for Topshelf.Autofac: the service is resolved from the Autofac container given to the host.
using Autofac;

namespace Topshelf.Autofac
{
    public static class AutofacHostExtensions
    {
        private static IContainer _container;

        public static HostConfigurator UseAutofacContainer(this HostConfigurator configurator, IContainer container)
        {
            _container = container;
            return configurator;
        }

        public static ServiceConfigurator<T> ConstructUsingAutofacContainer<T>(this ServiceConfigurator<T> configurator) where T : class
        {
            configurator.ConstructUsing(() => _container.Resolve<T>());
            return configurator;
        }
    }
}
