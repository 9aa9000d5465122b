/*
 * Registers the CPR wizard's page and review view models as extensions and sets up the elevation
 * objects they use. Load hooks a first-chance exception logger limited to this assembly and
 * registers the types. It then adds the assembly to Caliburn.Micro so views can be found for these
 * view models.
 */
using Autofac;
using ixvevo.OBVIZA.CPR.Components;
using ixvevo.OBVIZA.CPR.Logging;
using Caliburn.Micro;
using DigitalPersona.HPPT;
using System;
using System.Runtime.ExceptionServices;

namespace ixvevo.OBVIZA.CPR
{
    /// <summary>
    /// DI Registrations for this project
    /// </summary>
    public class CprCsmWizard : Autofac.Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            // Logs exceptions from this assembly before any catch block runs, including ones that
            // are handled later.
            AppDomain.CurrentDomain.FirstChanceException += FirstChanceException;

            HpLogger.Log.TraceIn();
            HpLogger.Log.Verbose("Registering types");

            base.Load(builder);

            // PageViewModel is also registered as itself, so it can be resolved directly as well
            // as among the IExtension instances.
            builder.RegisterType<Wizard.PageViewModel>()
                .As<IExtension>()
                .AsSelf()
                .WithExtensionMetadata()
                .InstancePerLifetimeScope();

            builder.RegisterType<Wizard.ReviewViewModel>()
                .As<IExtension>()
                .WithExtensionMetadata()
                .InstancePerLifetimeScope();

            // A new moniker is created on each resolve, while the request-elevation object is one
            // shared instance for the container.
            builder.RegisterType<ElevationMoniker<IWmiElevatedObject, WmiElevatedObject>>().As<IElevationMoniker<IWmiElevatedObject>>().InstancePerDependency();
            builder.RegisterType<RequestElevation<IWmiElevatedObject>>().As<IRequestElevation<IWmiElevatedObject>>().SingleInstance();

            Caliburn.Micro.AssemblySource.Instance.RegisterAssembly(this.ThisAssembly);

            HpLogger.Log.TraceOut();
        }

        private void FirstChanceException(object sender, FirstChanceExceptionEventArgs e)
        {
            if (e.Exception.Source == this.ThisAssembly.GetName().Name)
            {
                HpLogger.Log.Verbose(e.Exception, "First Chance Exception");
            }
        }
    }
}
