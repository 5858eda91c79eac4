using System;
using System.Reflection;
using System.Reflection.Emit;

namespace ValvoTec.Tests
{
    /// <summary>
    /// Mono has no PresentationFramework, and IViewManager names its WindowState, so Moq cannot
    /// proxy IViewManager. Tests that mock it first answer the load of PresentationFramework with
    /// an assembly made here that holds that one enum.
    /// </summary>
    internal static class PresentationFrameworkShim
    {
        private static Assembly _assembly;

        static PresentationFrameworkShim()
        {
            AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
            {
                if (new AssemblyName(args.Name).Name != "PresentationFramework") return null;
                if (_assembly == null)
                {
                    var builder = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("PresentationFramework"), AssemblyBuilderAccess.Run);
                    var windowState = builder.DefineDynamicModule("PresentationFramework").DefineEnum("System.Windows.WindowState", TypeAttributes.Public, typeof(int));
                    windowState.DefineLiteral("Normal", 0);
                    windowState.DefineLiteral("Minimized", 1);
                    windowState.DefineLiteral("Maximized", 2);
                    windowState.CreateTypeInfo();
                    _assembly = builder;
                }
                return _assembly;
            };
        }

        public static void Install()
        {
        }
    }
}
