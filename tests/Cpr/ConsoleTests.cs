using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Autofac;
using DigitalPersona.HPPT;
using ixvevo.OBVIZA.CPR;
using ixvevo.OBVIZA.CPR.Console;
using ixvevo.OBVIZA.CPR.Helper;
using ixvevo.OBVIZA.CPR.Helper.Rsa;
using ixvevo.OBVIZA.CPR.Properties;
using ixvevo.OBVIZA.CPR.Wizard;
using ixvevo.Platform.Shared.Helper;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Microsoft.Win32;
using Xunit;

namespace Security.Tests.Cpr
{
    /// <summary>
    /// The console page as the host opens it from the CPR module, on the emulated firmware.
    /// </summary>
    public class ConsoleTests : CprTest
    {
        /// <summary>
        /// One key pair serves every test in the class, since generating RSA-2048 keys is slow.
        /// </summary>
        private static readonly AsymmetricCipherKeyPair s_Key = NewKey();

        [Fact]
        public void ModuleRegistersTileMenuAndConsoleThatShowsTheState()
        {
            var extensions = Extensions<CprCsmModule>();
            var tile = Extension<HomeTileViewModel>(extensions, "CPR.Tile");
            Assert.Equal("CPR.Console", tile.NavigationTarget);
            Assert.Equal(Strings.AppName, tile.Title);
            Assert.NotEmpty((byte[])tile.Icon);
            Assert.Equal("CPR.Console", extensions.Single(e => (string)e.Metadata["Id"] == "CPR.Menu").Metadata["NavigationTarget"]);

            var console = Extension<CprControlViewModel>(extensions, "CPR.Console");
            console.Activate();

            Assert.Equal(RegistrationState.CprDeactivated, console.State);
            Assert.False(console.IsP21Provisioned);
            Assert.False(console.IsRemotelyManaged);
            Assert.False(console.IsCustomOsImage);
            Assert.False(console.IsImageDownloadScheduled);
            Assert.Empty(Dialogs.Shown);
        }

        [Fact]
        public void ActivateProvisionsP21AndDeactivateNeedsTheRightPin()
        {
            var log = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ixvevo", "Logs", "HpCprCsmPlugin.log");
            // Only the bytes appended after this length are searched, so older log lines cannot
            // satisfy the final assertion.
            var logLengthBefore = File.Exists(log) ? new FileInfo(log).Length : 0;
            var console = Console();
            console.IncludeDrivers = false;
            console.SecureErase = true;
            // Dialog answers are queued before the action and consumed in the order the dialogs
            // open.
            Dialogs.Answers.Enqueue(Pin("1234"));
            console.ActivateCpr();

            Assert.True(((TpmPinViewModel)Dialogs.Shown.Single()).ShowConfirmPin);
            Assert.Equal(RegistrationState.CprActivated, console.State);
            Assert.True(console.IsP21Provisioned);
            Assert.False(console.IsRemotelyManaged);
            Assert.False(console.IncludeDrivers);
            Assert.True(console.SecureErase);

            console.IncludeDrivers = true;
            console.SecureErase = false;
            // A wrong PIN must leave CPR activated.
            Dialogs.Answers.Enqueue(Pin("9999"));
            console.DeactivateCpr();
            Assert.Equal(RegistrationState.CprActivated, console.State);

            // The options are set again before the real deactivation; the asserts below check that
            // deactivation keeps them.
            console.IncludeDrivers = true;
            console.SecureErase = false;
            Dialogs.Answers.Enqueue(Pin("1234"));
            console.DeactivateCpr();

            Assert.False(((TpmPinViewModel)Dialogs.Shown.Last()).ShowConfirmPin);
            Assert.Equal(RegistrationState.CprDeactivated, console.State);
            Assert.True(console.IncludeDrivers);
            Assert.False(console.SecureErase);
            var written = File.ReadAllBytes(log);
            // If the log is shorter than before, the whole file is searched instead.
            Assert.Contains("Deactivate CPR: Success", Encoding.UTF8.GetString(written.Skip(logLengthBefore <= written.Length ? (int)logLengthBefore : 0).ToArray()));
        }

        [Theory]
        [InlineData("CERTIFICATE")]
        [InlineData("RSA PUBLIC KEY")]
        [InlineData("PUBLIC KEY")]
        [InlineData(null)]
        public void CustomImageIsProvisionedFromEachKeyFileAndDeprovisioned(string pemLabel)
        {
            var file = Path.Combine(Root, "custom.key");
            // A key file cut to 200 bytes cannot be read, and provisioning then opens no dialog,
            // not even the PIN prompt.
            File.WriteAllBytes(file, KeyFile(pemLabel).Take(200).ToArray());
            AppSettings.CustomKeyPath = file;
            Console().ProvisionCustomImage();
            Assert.Empty(Dialogs.Shown);

            File.WriteAllBytes(file, KeyFile(pemLabel));
            var text = Encoding.ASCII.GetString(File.ReadAllBytes(file));
            // Each format is parsed with its own reader to prove the file holds the test key's
            // modulus.
            var reader = pemLabel == "CERTIFICATE" ? new PublicKeyFromCertPem(text)
                : pemLabel == "RSA PUBLIC KEY" ? new PublicKeyFromPKCS1Pem(text)
                : pemLabel == "PUBLIC KEY" ? (ixvevo.Platform.Shared.Rsa.IRsaKey)new PublicKeyFromX509Pem(text)
                : new PublicKeyFromCertBin(File.ReadAllBytes(file));
            Assert.Equal(((RsaKeyParameters)s_Key.Public).Modulus.ToByteArrayUnsigned(), reader.modulus());

            AppSettings.CustomKeyPath = file;
            var console = Console();
            console.CustomImageUrl = "https://recovery.example/image";
            console.CustomImageUsername = "user";
            console.CustomImagePassword = "secret";
            console.CustomImageVersion = 3;
            Dialogs.Answers.Enqueue(Pin("1234"));
            console.ProvisionCustomImage();

            var again = Console();
            Assert.True(again.IsCustomOsImage);
            Assert.Equal("https://recovery.example/image", again.CustomImageUrl);
            Assert.Equal("user", again.CustomImageUsername);
            Assert.Equal("secret", again.CustomImagePassword);
            Assert.Equal(3, again.CustomImageVersion);

            Dialogs.Answers.Enqueue(Pin("1234"));
            again.DeprovisionCustomImage();
            Assert.False(again.IsCustomOsImage);
            // Deprovisioning leaves the password as an empty string, not null.
            Assert.Equal(string.Empty, again.CustomImagePassword);
        }

        [Fact]
        public void ImageDownloadScheduleIsCreatedReadBackAndDeleted()
        {
            File.WriteAllText(BiosSettings, "Feature Byte=" + WithChecksum("3ChW") + Environment.NewLine);
            var console = Console();
            console.ScheduleTime = 2.5;
            // Days given out of order come back in week order, Monday before Friday.
            console.ScheduleDays = new[] { DayOfWeek.Friday, DayOfWeek.Monday };
            console.CreateSchedule();

            Assert.True(console.IsImageDownloadScheduled);
            Assert.Equal(2.5, console.ScheduleTime);
            Assert.Equal(new[] { DayOfWeek.Monday, DayOfWeek.Friday }, console.ScheduleDays);

            console.DeleteSchedule();
            Assert.False(console.IsImageDownloadScheduled);
        }

        [Theory]
        [InlineData("3ChW", true, true)]
        [InlineData("3C5Y", true, false)]
        [InlineData("3ChW", false, false)]
        public void ImageDownloadIsSupportedByFeatureByteHwWithAValidChecksum(string codes, bool validChecksum, bool supported)
        {
            // '!' is not in the alphabet WithChecksum draws from, so ".!!" is a suffix the parser
            // refuses.
            File.WriteAllText(BiosSettings, "Feature Byte=" + (validChecksum ? WithChecksum(codes) : codes + ".!!") + Environment.NewLine);

            Assert.Equal(supported, Console().IsImageDownloadSupported);
        }

        [Fact]
        public void BiosPasswordIsAskedUntilRightBeforeP21IsProvisioned()
        {
            WmiBiosEmulatorSettings.BiosPassword = "admin";
            var console = Console();
            var messages = new List<string>();
            Dialogs.Answers.Enqueue(BiosPassword(messages, "wrong", "admin"));
            Dialogs.Answers.Enqueue(Pin("1234"));
            console.ActivateCpr();

            // One wrong password leaves two tries, and the message says so.
            Assert.Equal(string.Format(Strings.InvalidBiosPasswordWithAttemptsMessage, 2), messages[0]);
            Assert.Equal(RegistrationState.CprActivated, console.State);
        }

        [Fact]
        public void BiosPasswordDialogCountsDownTheTriesAndThenStaysDisabled()
        {
            WmiBiosEmulatorSettings.BiosPassword = "admin";
            var console = Console();
            var messages = new List<string>();
            Dialogs.Answers.Enqueue(BiosPassword(messages, "a", "b", "c"));
            console.ActivateCpr();

            // Three wrong passwords use up every try; no PIN dialog follows, so only the password
            // dialog is shown.
            Assert.Equal(new[] { string.Format(Strings.InvalidBiosPasswordWithAttemptsMessage, 2), Strings.InvalidBiosPasswordWithOneAttemptMessage, Strings.NoMoreTriesLeftMessage }, messages);
            Assert.Single(Dialogs.Shown);
            Assert.False(console.IsP21Provisioned);

            // A later attempt reopens the dialog disabled, with the no-tries message.
            console.ActivateCpr();
            var reopened = (BiosPasswordViewModel)Dialogs.Shown.Last();
            Assert.False(reopened.BiosAdminPasswordIsEnabled);
            Assert.Equal(Strings.NoMoreTriesLeftMessage, reopened.InvalidPasswordText);

            // Rebooting restores the tries, after which the right password is accepted.
            console.Reboot();
            Dialogs.Answers.Enqueue(BiosPassword(messages, "admin"));
            Dialogs.Answers.Enqueue(Pin("1234"));
            console.ActivateCpr();
            Assert.Equal(RegistrationState.CprActivated, console.State);
        }

        [Fact]
        public void RemotelyManagedSystemIsShownNotChanged()
        {
            Dialogs.Answers.Enqueue(Pin("1234"));
            Console().ActivateCpr();
            // Deleting the emulator's registry key removes the local P21 keys while the firmware
            // stays provisioned, so the system reads as remotely managed.
            Registry.LocalMachine.DeleteSubKeyTree(@"Software\HP\TpmEmulator");

            var console = Console();
            console.DeactivateCpr();

            Assert.True(console.IsRemotelyManaged);
            Assert.Equal(RegistrationState.CprActivated, console.State);
            // The only dialog is the PIN prompt from activation; deactivating a remotely managed
            // system asks for nothing.
            Assert.Single(Dialogs.Shown);
        }

        [Fact]
        public void DeclinedElevationLeavesTheConsoleUnchangeable()
        {
            // Throwing OperationCanceledException from Create stands for a declined elevation
            // prompt.
            var console = Console(builder => builder.RegisterInstance(new DecliningMoniker()).As<IElevationMoniker<IWmiElevatedObject>>());

            Assert.Equal(RegistrationState.ElevationRequired, console.State);
            console.ActivateCpr();
            Assert.Empty(Dialogs.Shown);
        }

        /// <summary>
        /// A feature byte string of the codes with the checksum that the parser accepts.
        /// </summary>
        private static string WithChecksum(string codes)
        {
            const string alphabet = "ABDEFGHMNQRTYadefghmnqrty2345789";
            // All 32 × 32 = 1024 two-character suffixes are tried, and the first one the parser
            // accepts is used.
            return (from a in alphabet from b in alphabet select codes + "." + a + b).First(s => FeatureByteParser.Parse(s).Count > 0);
        }

        private static AsymmetricCipherKeyPair NewKey()
        {
            var generator = new RsaKeyPairGenerator();
            generator.Init(new KeyGenerationParameters(new SecureRandom(), 2048));
            return generator.GenerateKeyPair();
        }

        /// <summary>
        /// The public key as a PEM block of the label (a certificate, PKCS#1 or X.509), or a DER
        /// certificate when the label is null.
        /// </summary>
        private static byte[] KeyFile(string pemLabel)
        {
            var key = (RsaKeyParameters)s_Key.Public;
            byte[] der;
            if (pemLabel == "RSA PUBLIC KEY")
            {
                der = new RsaPublicKeyStructure(key.Modulus, key.Exponent).GetDerEncoded();
            }
            else if (pemLabel == "PUBLIC KEY")
            {
                der = SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(key).GetDerEncoded();
            }
            else
            {
                var generator = new X509V3CertificateGenerator();
                // The certificate is valid from a day before now to a day after.
                generator.SetSerialNumber(BigInteger.One);
                generator.SetIssuerDN(new X509Name("CN=Recovery"));
                generator.SetSubjectDN(new X509Name("CN=Recovery"));
                generator.SetNotBefore(DateTime.UtcNow.AddDays(-1));
                generator.SetNotAfter(DateTime.UtcNow.AddDays(1));
                generator.SetPublicKey(key);
                der = generator.Generate(new Asn1SignatureFactory("SHA256WITHRSA", s_Key.Private)).GetEncoded();
            }

            // Base64 lines break every 76 characters; a null label returns the raw DER certificate
            // that PublicKeyFromCertBin reads.
            return pemLabel == null ? der : Encoding.ASCII.GetBytes($"-----BEGIN {pemLabel}-----\n{Convert.ToBase64String(der, Base64FormattingOptions.InsertLineBreaks)}\n-----END {pemLabel}-----\n");
        }

        private sealed class DecliningMoniker : IElevationMoniker<IWmiElevatedObject>
        {
            public IElevated<IWmiElevatedObject> Create()
            {
                throw new OperationCanceledException();
            }
        }
    }
}
