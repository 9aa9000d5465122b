/*
 * Registers the VELLANEX console feature with an Autofac container when the module is loaded. One
 * manifest manager, one elevation moniker for the elevated WMI object and one elevation requester
 * are each shared across the container. The module then adds the console and notifications view
 * models, a home tile, a side menu item and a side menu header, and these point at the views by
 * navigation name. Finally it hands its assembly to Caliburn.Micro so that views can be found for
 * these view models.
 */
using Autofac;
using Caliburn.Micro;
using DigitalPersona.HPPT;
using ixvevo.OBVIZA.VELLANEX.Components;
using ixvevo.OBVIZA.VELLANEX.Logging;
using ixvevo.OBVIZA.VELLANEX.Properties;
using ixvevo.OBVIZA.VELLANEX.Resources;
using System;

namespace ixvevo.OBVIZA.VELLANEX
{
    public class VellanexCsmModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            // Each Load call adds one more handler, and the handler stays subscribed for the life
            // of the AppDomain, so loading this module twice logs each matching exception twice.
            AppDomain.CurrentDomain.FirstChanceException += FirstChanceException;

            HpLogger.Log.TraceIn();
            HpLogger.Log.Verbose("Registering types");
            base.Load(builder);

            // SingleInstance makes every consumer in the container share the same manager and
            // elevation objects.
            builder.RegisterType<ManifestManager>().As<IManifestManager>().SingleInstance();
            builder.RegisterType<ElevationMoniker<IWmiElevatedObject, WmiElevatedObject>>()
                .As<IElevationMoniker<IWmiElevatedObject>>()
                .SingleInstance();
            builder.RegisterType<RequestElevation<IWmiElevatedObject>>()
                .As<IRequestElevation<IWmiElevatedObject>>()
                .SingleInstance();

            builder.RegisterType<Console.VellanexConsoleViewModel>().As<IExtension>()
                .WithExtensionMetadata()
                .InstancePerLifetimeScope();

            // The "VELLANEX.Notifications" name must match the navigation target used by the side menu
            // header below.
            builder.RegisterType<Notifications.NotificationsViewModel>().As<IExtension>()
                .Named<INavigationExtension>("VELLANEX.Notifications")
                .WithExtensionMetadata()
                .InstancePerLifetimeScope();

            // Tile clicks navigate to "VELLANEX.Console"; that key must match the console view's
            // navigation name.
            builder.RegisterType<HomeTileViewModel>().As<IExtension>()
                .WithExtensionMetadata(
                    "VELLANEX.Tile",
                    "F9F00C3B-9593-4674-A63B-5B60C3B92F68",
                    1)
                .OnActivating(p => p.Instance.Configure(
                    Strings.AppTitle,
                    "VELLANEX.Console",
                    Icons.VellanexCsmIcon))
                .InstancePerLifetimeScope();

            builder.RegisterType<SideMenuSubItemViewModel>().As<IExtension>()
                .WithExtensionMetadata(
                    "VELLANEX.Menu",
                    "406AE8A9-0004-4759-A81F-A359D5D77E8D",
                    8000)
                .WithNavigationMetadata("VELLANEX.Console")
                .OnActivating(p => p.Instance.Configure(Strings.AppTitle))
                .InstancePerLifetimeScope();

            // Configure runs when each instance is activated, so the header in every new lifetime
            // scope gets its notifications title and icon before use.
            builder.RegisterType<SideMenuHeaderItemViewModel>().As<IExtension>()
                .WithExtensionMetadata(
                    "DFEA675E-549B-4966-9B97-51CFF4567875",
                    "30B2DCFE-86D5-42D5-BE6A-D05E6C4FE4D8",
                1)
                .WithNavigationMetadata("VELLANEX.Notifications")
                .OnActivating(p => p.Instance.Configure(Strings.Notifications, Icons.NotificationIcon))
                .InstancePerLifetimeScope();

            // Caliburn.Micro searches the assemblies in AssemblySource when it locates views by
            // convention, so without this call the views for the view models above would not be
            // found.
            AssemblySource.Instance.RegisterAssembly(ThisAssembly);

            HpLogger.Log.TraceOut();
        }

        private void FirstChanceException(object sender, System.Runtime.ExceptionServices.FirstChanceExceptionEventArgs e)
        {
            // First-chance events fire even for exceptions that are caught later, so exceptions
            // handled inside this assembly are logged too; the filter only compares Source with
            // the assembly name.
            if (e.Exception.Source == this.ThisAssembly.GetName().Name)
            {
                HpLogger.Log.Verbose("First Chance Exception: " + e.Exception.Message);
            }
        }
    }
}
