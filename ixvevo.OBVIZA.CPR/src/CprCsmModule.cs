/*
 * Registers the CPR console's view models as extensions with the Autofac container and sets up the
 * elevation objects they use. Autofac calls Load while the container is built. Load first hooks a
 * first-chance exception logger for this assembly, then registers the types, then adds the
 * assembly to Caliburn.Micro.
 */
using Autofac;
using ixvevo.OBVIZA.CPR.Components;
using ixvevo.OBVIZA.CPR.Logging;
using ixvevo.OBVIZA.CPR.Properties;
using Caliburn.Micro;
using DigitalPersona.HPPT;
using ixvevo.OBVIZA.CPR.Resources;
using System;
using System.Runtime.ExceptionServices;

namespace ixvevo.OBVIZA.CPR
{
    /// <summary>
    /// DI Registrations for this project
    /// </summary>
    public class CprCsmModule : Autofac.Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            // The handler sees each exception in the app domain before any catch block runs, so
            // exceptions that are later handled are logged too.
            AppDomain.CurrentDomain.FirstChanceException += FirstChanceException;

            HpLogger.Log.TraceIn();
            HpLogger.Log.Verbose("Registering types");

            base.Load(builder);

            // Each view model below is exposed as IExtension with one instance per lifetime scope.
            builder.RegisterType<Console.CprControlViewModel>()
                .As<IExtension>()
                .WithExtensionMetadata()
                .InstancePerLifetimeScope();

            // OnActivating runs Configure on each new instance before it is handed out. The
            // "CPR.Console" value matches the navigation metadata on the side menu item below.
            builder.RegisterType<HomeTileViewModel>()
                .As<IExtension>()
                .WithExtensionMetadata("CPR.Tile", "F9F00C3B-9593-4674-A63B-5B60C3B92F68", 2)
                .OnActivating(p => p.Instance.Configure(Strings.AppName, "CPR.Console", Icons.CprCsmIcon))
                .InstancePerLifetimeScope();

            builder.RegisterType<SideMenuSubItemViewModel>()
                .As<IExtension>()
                .WithExtensionMetadata("CPR.Menu", "406AE8A9-0004-4759-A81F-A359D5D77E8D", 8001)
                .WithNavigationMetadata("CPR.Console")
                .OnActivating(p => p.Instance.Configure(Strings.AppName))
                .InstancePerLifetimeScope();

            // Both elevation objects are single instances for the whole container, with
            // WmiElevatedObject as the moniker's concrete type.
            builder.RegisterType<ElevationMoniker<IWmiElevatedObject, WmiElevatedObject>>().As<IElevationMoniker<IWmiElevatedObject>>().SingleInstance();
            builder.RegisterType<RequestElevation<IWmiElevatedObject>>().As<IRequestElevation<IWmiElevatedObject>>().SingleInstance();

            // Caliburn.Micro looks for views only in assemblies listed in AssemblySource, so this
            // lets the view models above find their views.
            Caliburn.Micro.AssemblySource.Instance.RegisterAssembly(this.ThisAssembly);

            HpLogger.Log.TraceOut();
        }

        private void FirstChanceException(object sender, FirstChanceExceptionEventArgs e)
        {
            // Exception.Source defaults to the name of the assembly whose code threw, so this
            // compares against the simple assembly name.
            if (e.Exception.Source == this.ThisAssembly.GetName().Name)
            {
                HpLogger.Log.Verbose(e.Exception, "First Chance Exception");
            }
        }
    }
}
