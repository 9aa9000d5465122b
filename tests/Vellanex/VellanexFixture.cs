using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Text;
using Autofac;
using Autofac.Features.Metadata;
using Caliburn.Micro;
using DigitalPersona.HPPT;
using ixvevo.OBVIZA.VELLANEX;
using ixvevo.OBVIZA.VELLANEX.Components;
using ixvevo.OBVIZA.VELLANEX.Console;
using ixvevo.OBVIZA.VELLANEX.Data;
using ixvevo.OBVIZA.VELLANEX.Wizard;
using ixvevo.Platform.Shared.Helper;
using Microsoft.Win32;

namespace Security.Tests.Vellanex
{
    /// <summary>
    /// Answers each dialog the plug-in opens with Answer, in place of the user.
    /// </summary>
    public sealed class ScriptedWindowManager : IWindowManager
    {
        public Action<object> Answer;

        public List<object> Shown { get; } = new List<object>();

        /// <summary>
        /// Every dialog is recorded in order, and the result is always null. The view models act
        /// through Submit, not through the dialog result.
        /// </summary>
        public bool? ShowDialog(object rootModel, object context = null, IDictionary<string, object> settings = null)
        {
            Shown.Add(rootModel);
            Answer(rootModel);
            return null;
        }
    }

    /// <summary>
    /// The VELLANEX modules joined as the host joins them, with emulation on and a user who enters
    /// the right BIOS password and PIN.
    /// </summary>
    public abstract class VellanexFixture : TestEnvironment
    {
        protected const string Pin = "123456";
        protected const string PageId = "C9A2D8C0-E83B-45D2-91F8-00010C5DC9C8";
        protected const string ReviewId = "797E49FA-8442-469C-8CF3-FB03517540A0";
        protected readonly ScriptedWindowManager Dialogs = new ScriptedWindowManager();

        protected VellanexFixture()
        {
            // The plug-in reads emulation from this key. Writing under HKLM needs the tests to run
            // elevated.
            Registry.LocalMachine.CreateSubKey(@"Software\HP\VELLANEX").SetValue("Emulation", 1, RegistryValueKind.DWord);
            // The password is read when the dialog opens, so a test may change it after
            // construction.
            Dialogs.Answer = dialog => Enter(dialog, WmiBiosEmulatorSettings.BiosPassword, Pin);
        }

        /// <summary>
        /// Dialogs are matched by type. Any other dialog is left unanswered.
        /// </summary>
        protected static void Enter(object dialog, string biosPassword, string pin)
        {
            if (dialog is BiosPasswordViewModel bios)
            {
                bios.Password = Secure(biosPassword);
                bios.Submit();
            }
            if (dialog is TpmPinViewModel tpmPin)
            {
                tpmPin.Pin = Secure(pin);
                tpmPin.Submit();
            }
        }

        /// <summary>
        /// Extra registrations come last, so under Autofac they replace the modules' defaults when
        /// a single service is resolved.
        /// </summary>
        protected IContainer Build(Action<ContainerBuilder> more = null)
        {
            var builder = new ContainerBuilder();
            builder.RegisterModule<VellanexCsmModule>();
            builder.RegisterModule<VellanexCsmWizard>();
            builder.RegisterInstance(Dialogs).As<IWindowManager>();
            more?.Invoke(builder);
            return builder.Build();
        }

        protected static Meta<IExtension> Extension(IContainer container, string id)
        {
            // Single throws when the id is missing or registered twice.
            return container.Resolve<IEnumerable<Meta<IExtension>>>().Single(m => (string)m.Metadata["Id"] == id);
        }

        protected static VellanexConsoleViewModel Console(IContainer container)
        {
            var console = (VellanexConsoleViewModel)Extension(container, "VELLANEX.Console").Value;
            // Deactivating then activating makes the console load its state afresh. Tests use this
            // to read back what was stored.
            console.Deactivate(false);
            console.Activate();
            return console;
        }

        /// <summary>
        /// Goes through the wizard page with VELLANEX chosen; true when the review shows it done.
        /// </summary>
        protected static bool Enroll(IContainer container, string pin = Pin, string confirmPin = Pin)
        {
            var page = (PageViewModel)Extension(container, PageId).Value;
            page.Activate();
            page.EnableVellanex = true;
            page.Password = Secure(WmiBiosEmulatorSettings.BiosPassword);
            page.Pin = Secure(pin);
            page.ConfirmPin = Secure(confirmPin);
            // The page acts on its input when it is left, and the review then shows whether that
            // worked.
            page.Deactivate(false);
            return Review(container);
        }

        /// <summary>
        /// Shows the review page again, as the wizard does after the page; true when it shows VELLANEX done.
        /// </summary>
        protected static bool Review(IContainer container)
        {
            var review = (ReviewViewModel)Extension(container, ReviewId).Value;
            review.Deactivate(false);
            review.Activate();
            return review.IsCompleted;
        }

        protected static Category Item(ManifestViewModel manifest, string name)
        {
            return Flatten(manifest).Single(c => c.Name == name);
        }

        protected static IEnumerable<Category> Flatten(ManifestViewModel manifest)
        {
            return Flatten(manifest.Children);
        }

        private static IEnumerable<Category> Flatten(IEnumerable<Category> categories)
        {
            // Depth first, each parent before its children. Tests compare names in this order.
            return categories.SelectMany(c => new[] { c }.Concat(Flatten(c.GetChildren())));
        }

        protected static ManifestObject Read(string xml)
        {
            return new ManifestManager().Read(Encoding.UTF8.GetBytes(xml));
        }

        protected static SecureString Secure(string text)
        {
            var secure = new SecureString();
            text.Apply(secure.AppendChar);
            return secure;
        }
    }
}
