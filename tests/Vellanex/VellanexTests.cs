using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autofac;
using Caliburn.Micro;
using DigitalPersona.HPPT;
using ixvevo.OBVIZA.VELLANEX;
using ixvevo.OBVIZA.VELLANEX.Console;
using ixvevo.OBVIZA.VELLANEX.Notifications;
using ixvevo.OBVIZA.VELLANEX.Properties;
using ixvevo.OBVIZA.VELLANEX.ViewModels;
using ixvevo.OBVIZA.VELLANEX.Wizard;
using ixvevo.Platform.Shared;
using ixvevo.Platform.Shared.Helper;
using Xunit;

namespace Security.Tests.Vellanex
{
    /// <summary>
    /// The plug-in as the host runs it: modules, wizard, console and its dialogs on the emulated
    /// firmware.
    /// </summary>
    public class VellanexTests : VellanexFixture
    {
        /// <summary>
        /// Stands for a user who refuses elevation: Create always throws
        /// OperationCanceledException.
        /// </summary>
        private sealed class DecliningMoniker : IElevationMoniker<IWmiElevatedObject>
        {
            public IElevated<IWmiElevatedObject> Create()
            {
                throw new OperationCanceledException();
            }
        }

        [Fact]
        public void ModulesRegisterTheHostsExtensions()
        {
            var container = Build();
            var extensions = container.Resolve<IEnumerable<Autofac.Features.Metadata.Meta<IExtension>>>().ToList();

            // The order in which the modules register these extensions.
            Assert.Equal(new[] { "VELLANEX.Console", "VELLANEX.Notifications", "VELLANEX.Tile", "VELLANEX.Menu",
                "DFEA675E-549B-4966-9B97-51CFF4567875", PageId, ReviewId }, extensions.Select(m => (string)m.Metadata["Id"]));
            var tile = (HomeTileViewModel)Extension(container, "VELLANEX.Tile").Value;
            Assert.Equal(Strings.AppTitle, tile.Title);
            Assert.Equal("VELLANEX.Console", tile.NavigationTarget);
            Assert.Equal("VELLANEX.Console", Extension(container, "VELLANEX.Menu").Metadata["NavigationTarget"]);
            var header = Extension(container, "DFEA675E-549B-4966-9B97-51CFF4567875");
            Assert.Equal("VELLANEX.Notifications", header.Metadata["NavigationTarget"]);
            Assert.NotEmpty((byte[])((SideMenuHeaderItemViewModel)header.Value).Icon);
            var notifications = container.ResolveNamed<INavigationExtension>("VELLANEX.Notifications");
            Assert.Equal(Strings.Notifications, ((NotificationsViewModel)notifications).DisplayName);
            // The wizard page must come before its review page.
            Assert.True((int)Extension(container, PageId).Metadata["Order"] < (int)Extension(container, ReviewId).Metadata["Order"]);
        }

        [Fact]
        public void DeclinedElevationLeavesNothingToDo()
        {
            // Registered after the modules, so this moniker replaces theirs.
            var container = Build(b => b.RegisterType<DecliningMoniker>().As<IElevationMoniker<IWmiElevatedObject>>());
            var console = Console(container);

            Assert.Equal(RegistrationState.ElevationRequired, console.State);
            Assert.Null(console.Manifest);
            Assert.False(console.CanSubmitButton || console.CanDeactivateButton);
            Assert.False(Enroll(container));
        }

        [Fact]
        public void WithoutEmulationTheSystemIsUnsupported()
        {
            // The fixture's key is removed too, since it turns emulation back on for the plug-in.
            Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(@"Software\HP\VELLANEX");
            SystemInterface.EmulationEnabled = false;
            var container = Build();

            var console = Console(container);
            Assert.Equal(RegistrationState.Unsupported, console.State);
            // Even unsupported, the console shows the default manifest rather than none.
            Assert.True(console.Manifest.IsDefault);
            Assert.False(Enroll(container));
        }

        [Fact]
        public void WizardEnrollsAndConsoleShowsTheDefaultManifest()
        {
            var container = Build();
            // A fresh emulator starts with P21 unprovisioned.
            Assert.Equal(RegistrationState.P21Unprovisioned, Console(container).State);

            Assert.True(Enroll(container));
            var console = Console(container);
            Assert.Equal(RegistrationState.VellanexActivated, console.State);
            Assert.Equal("1.0.0.0", console.VersionText);
            Assert.True(console.Manifest.IsDefault);
            // At defaults there is nothing to submit and nothing to reset.
            Assert.False(console.CanSubmitButton || console.CanDefaultButton);
            Assert.Equal(new[] { "Security", "Antivirus", "Disk encryption", "Firewall", "Block inbound", "Block outbound" },
                Flatten(console.Manifest).Select(c => c.Name));
        }

        [Fact]
        public void WizardRefusesANewPinTheRulesRefuse()
        {
            var container = Build();

            // Empty, too short and mismatched PINs are each refused, and nothing is provisioned.
            Assert.False(Enroll(container, "", ""));
            Assert.False(Enroll(container, "12", "12"));
            Assert.False(Enroll(container, Pin, "654321"));
            Assert.Equal(RegistrationState.P21Unprovisioned, Console(container).State);

            // Back on the same page, the PIN typed before stays; only the confirmation is corrected.
            var page = (PageViewModel)Extension(container, PageId).Value;
            page.Activate();
            page.ConfirmPin = Secure(Pin);
            page.Deactivate(false);
            Assert.True(Review(container));
        }

        [Fact]
        public void EditIsSubmittedReadBackCancelledAndReset()
        {
            var container = Build();
            Enroll(container);
            var console = Console(container);
            Item(console.Manifest, "Antivirus").IsSelected = false;
            Assert.True(console.CanSubmitButton && console.CanDefaultButton);

            console.SubmitButton();
            // Submitting asks for the PIN, and only that one dialog appears.
            Assert.IsType<TpmPinViewModel>(Dialogs.Shown.Single());
            // A fresh console reads the stored selection back from the firmware.
            console = Console(container);
            Assert.False(Item(console.Manifest, "Antivirus").IsSelected);
            Assert.False(console.Manifest.HasChanged || console.Manifest.IsDefault);

            Item(console.Manifest, "Firewall").IsSelected = false;
            // Cancel returns to the stored selection, not to the defaults.
            console.CancelButton();
            Assert.True(Item(console.Manifest, "Firewall").IsSelected);
            Assert.False(Item(console.Manifest, "Antivirus").IsSelected);
            // The defaults differ from what is stored, so they can be submitted.
            console.DefaultButton();
            Assert.True(Item(console.Manifest, "Antivirus").IsSelected);
            Assert.True(console.Manifest.IsDefault && console.CanSubmitButton);
        }

        [Fact]
        public void WrongPinStoresNothing()
        {
            var container = Build();
            Enroll(container);
            var console = Console(container);
            Item(console.Manifest, "Antivirus").IsSelected = false;
            // Wrong PIN with an empty BIOS password. The console then shows nothing was stored.
            Dialogs.Answer = dialog => Enter(dialog, string.Empty, "654321");

            console.SubmitButton();
            Assert.True(Console(container).Manifest.IsDefault);
        }

        [Fact]
        public void DeactivateAsksBiosPasswordAndPinThenRebootKeepsTheState()
        {
            WmiBiosEmulatorSettings.BiosPassword = "bios-pw";
            var container = Build();
            Assert.True(Enroll(container));
            var console = Console(container);

            console.DeactivateButton();
            // The BIOS password is asked first, then the PIN.
            Assert.Equal(new[] { typeof(BiosPasswordViewModel), typeof(TpmPinViewModel) }, Dialogs.Shown.Select(d => d.GetType()));
            Assert.Equal(RegistrationState.VellanexDeactivated, console.State);
            // The deactivated state must survive a reboot.
            console.RebootButton();
            Assert.Equal(RegistrationState.VellanexDeactivated, Console(container).State);
        }

        [Fact]
        public void BiosPasswordDialogCountsDownItsTries()
        {
            // With a BIOS password set, submitting asks for it first.
            WmiBiosEmulatorSettings.BiosPassword = "bios-pw";
            var container = Build();
            Enroll(container);
            var console = Console(container);
            Item(console.Manifest, "Antivirus").IsSelected = false;
            var texts = new List<string>();
            BiosPasswordViewModel dialog = null;
            Dialogs.Answer = d =>
            {
                dialog = (BiosPasswordViewModel)d;
                for (var i = 0; i < 3; i++)
                {
                    dialog.Password = Secure("wrong" + i);
                    dialog.Submit();
                    texts.Add(dialog.InvalidPasswordText);
                }
            };

            console.SubmitButton();
            // Messages count down from 2 tries, to one, to none left.
            Assert.Equal(new[] { string.Format(Strings.InvalidBiosPasswordWithAttemptsMessage, 2),
                Strings.InvalidBiosPasswordWithOneAttemptMessage, Strings.NoMoreTriesLeftMessage }, texts);
            // With no tries left, the password field and Submit are disabled.
            Assert.False(dialog.BiosAdminPasswordIsEnabled || dialog.CanSubmit);
            // After the lockout no PIN dialog follows, and the manifest stays at defaults.
            Assert.Single(Dialogs.Shown);
            Assert.True(Console(container).Manifest.IsDefault);
        }
    }
}
