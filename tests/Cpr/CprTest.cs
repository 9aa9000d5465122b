using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using Autofac;
using Autofac.Features.Metadata;
using Caliburn.Micro;
using DigitalPersona.HPPT;
using ixvevo.OBVIZA.CPR;
using ixvevo.OBVIZA.CPR.Console;
using Microsoft.Win32;

namespace Security.Tests.Cpr
{
    /// <summary>
    /// The host's part: a container built from a CPR module and a window manager whose dialogs are
    /// answered by script. Emulation is on, the BIOS settings store and the task folder are the
    /// test's own.
    /// </summary>
    public abstract class CprTest : TestEnvironment, IDisposable
    {
        private const string CprKey = @"Software\HP\HP Cloud Platform Recovery";
        protected readonly ScriptedWindowManager Dialogs = new ScriptedWindowManager();
        protected readonly string BiosSettings = Path.Combine(Root, "BiosSettings.txt");
        private readonly object m_CustomKeyPath;

        protected CprTest()
        {
            using (var key = Registry.LocalMachine.CreateSubKey(CprKey))
            {
                key.SetValue("Emulation", 1, RegistryValueKind.DWord);
            }

            File.Delete(BiosSettings);
            Environment.SetEnvironmentVariable("IXVEVO_BIOS_SETTINGS", BiosSettings);
            Environment.SetEnvironmentVariable("IXVEVO_TASKS", Path.Combine(Root, "tasks", Guid.NewGuid().ToString("N")));
            m_CustomKeyPath = Registry.CurrentUser.OpenSubKey(CprKey)?.GetValue("CustomKeyPath");
        }

        /// <summary>
        /// CustomKeyPath is a value of the user's own registry: it is put back as it was.
        /// </summary>
        public void Dispose()
        {
            using (var key = Registry.CurrentUser.CreateSubKey(CprKey))
            {
                if (m_CustomKeyPath == null)
                {
                    key.DeleteValue("CustomKeyPath", false);
                }
                else
                {
                    key.SetValue("CustomKeyPath", m_CustomKeyPath);
                }
            }
        }

        /// <summary>
        /// All extensions of the module, as the host resolves them.
        /// </summary>
        protected List<Meta<IExtension>> Extensions<TModule>(Action<ContainerBuilder> after = null)
            where TModule : Autofac.Module, new()
        {
            var builder = new ContainerBuilder();
            builder.RegisterInstance(Dialogs).As<IWindowManager>();
            builder.RegisterModule<TModule>();
            after?.Invoke(builder);
            return builder.Build().Resolve<IEnumerable<Meta<IExtension>>>().ToList();
        }

        protected static T Extension<T>(IEnumerable<Meta<IExtension>> extensions, string id)
        {
            return (T)extensions.Single(e => (string)e.Metadata["Id"] == id).Value;
        }

        protected CprControlViewModel Console(Action<ContainerBuilder> after = null)
        {
            var console = Extension<CprControlViewModel>(Extensions<CprCsmModule>(after), "CPR.Console");
            console.Activate();
            return console;
        }

        protected static SecureString Secure(string text)
        {
            var secure = new SecureString();
            foreach (var c in text)
            {
                secure.AppendChar(c);
            }

            return secure;
        }

        /// <summary>
        /// Answers a PIN dialog (create or enter mode) with the PIN.
        /// </summary>
        protected static Action<object> Pin(string pin)
        {
            return dialog =>
            {
                var pinDialog = (TpmPinViewModel)dialog;
                pinDialog.Pin = Secure(pin);
                pinDialog.ConfirmPin = Secure(pin);
                pinDialog.Submit();
            };
        }

        /// <summary>
        /// Answers a BIOS password dialog with each password in turn, noting the message after each.
        /// </summary>
        protected static Action<object> BiosPassword(List<string> messages, params string[] passwords)
        {
            return dialog =>
            {
                var passwordDialog = (BiosPasswordViewModel)dialog;
                foreach (var password in passwords)
                {
                    passwordDialog.Password = Secure(password);
                    passwordDialog.Submit();
                    messages.Add(passwordDialog.InvalidPasswordText);
                }
            };
        }
    }

    /// <summary>
    /// Shows a dialog as the host's window manager does (activate, then close) and lets the next
    /// scripted answer act on it in between; a dialog without an answer is closed unanswered.
    /// </summary>
    public sealed class ScriptedWindowManager : IWindowManager
    {
        public readonly Queue<Action<object>> Answers = new Queue<Action<object>>();
        public readonly List<object> Shown = new List<object>();

        public bool? ShowDialog(object rootModel, object context = null, IDictionary<string, object> settings = null)
        {
            Shown.Add(rootModel);
            ((IActivate)rootModel).Activate();
            if (Answers.Count > 0)
            {
                Answers.Dequeue()(rootModel);
            }

            ((IDeactivate)rootModel).Deactivate(true);
            return null;
        }
    }
}
