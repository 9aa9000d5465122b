/*
 * Registers the VELLANEX wizard with an Autofac container: its page and review view models as
 * extensions, the manifest manager and elevation services they can use, and its assembly for
 * Caliburn.Micro view lookup. Unlike in the console module, each resolve of the elevation moniker
 * here yields a new instance.
 */
using Autofac;
using Caliburn.Micro;
using DigitalPersona.HPPT;
using ixvevo.OBVIZA.VELLANEX.Components;
using ixvevo.OBVIZA.VELLANEX.Logging;
using ixvevo.OBVIZA.VELLANEX.Wizard;
using System;

namespace ixvevo.OBVIZA.VELLANEX
{
    public class VellanexCsmWizard : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            // As in the console module, one handler is added per Load call, and it logs only
            // exceptions whose Source is this assembly's name.
            AppDomain.CurrentDomain.FirstChanceException += FirstChanceException;

            HpLogger.Log.TraceIn();
            HpLogger.Log.Verbose("Registering types");
            base.Load(builder);

            // AsSelf lets the page view model also be resolved by its own type, not only as an
            // IExtension.
            builder.RegisterType<PageViewModel>().As<IExtension>()
                .AsSelf()
                .WithExtensionMetadata()
                .InstancePerLifetimeScope();

            builder.RegisterType<ReviewViewModel>().As<IExtension>()
                .WithExtensionMetadata()
                .InstancePerLifetimeScope();

            builder.RegisterType<ManifestManager>().As<IManifestManager>().SingleInstance();
            builder.RegisterType<ElevationMoniker<IWmiElevatedObject, WmiElevatedObject>>()
                .As<IElevationMoniker<IWmiElevatedObject>>()
                .InstancePerDependency();

            builder.RegisterType<RequestElevation<IWmiElevatedObject>>()
                .As<IRequestElevation<IWmiElevatedObject>>()
                .SingleInstance();

            AssemblySource.Instance.RegisterAssembly(ThisAssembly);

            HpLogger.Log.TraceOut();
        }

        private void FirstChanceException(object sender, System.Runtime.ExceptionServices.FirstChanceExceptionEventArgs e)
        {
            if (e.Exception.Source == this.ThisAssembly.GetName().Name)
            {
                HpLogger.Log.Verbose("First Chance Exception: " + e.Exception.Message);
            }
        }
    }
}
