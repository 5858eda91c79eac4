using System;
using System.Reflection;
using System.Reflection.Emit;

namespace ValvoTec.Tests
{
    /// <summary>
    /// Mono has no PresentationFramework or PresentationCore, and IViewManager names the first's
    /// WindowState, so Moq cannot proxy IViewManager; the motion zone and region grid view models'
    /// interfaces name PresentationCore's Visibility and SolidColorBrush, so Mono cannot load those
    /// classes. Tests that mock the view manager first answer the loads of those assemblies with
    /// assemblies made here that hold only those types; no test touches a value of them.
    /// </summary>
    internal static class PresentationFrameworkShim
    {
        private static Assembly _framework, _core;

        static PresentationFrameworkShim()
        {
            AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
            {
                var name = new AssemblyName(args.Name).Name;
                if (name == "PresentationFramework")
                    return _framework ?? (_framework = Define(name, module => Enum(module, "System.Windows.WindowState", "Normal", "Minimized", "Maximized")));
                if (name == "PresentationCore")
                    return _core ?? (_core = Define(name, module =>
                    {
                        Enum(module, "System.Windows.Visibility", "Visible", "Hidden", "Collapsed");
                        module.DefineType("System.Windows.Media.SolidColorBrush", TypeAttributes.Public).CreateTypeInfo();
                    }));
                return null;
            };
        }

        private static Assembly Define(string name, Action<ModuleBuilder> types)
        {
            var builder = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName(name), AssemblyBuilderAccess.Run);
            types(builder.DefineDynamicModule(name));
            return builder;
        }

        private static void Enum(ModuleBuilder module, string name, params string[] values)
        {
            var type = module.DefineEnum(name, TypeAttributes.Public, typeof(int));
            for (int i = 0; i < values.Length; i++) type.DefineLiteral(values[i], i);
            type.CreateTypeInfo();
        }

        public static void Install()
        {
        }
    }
}
