using System;
using System.IO;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Security.Tests
{
    /// <summary>
    /// Keeps the registry of the tests apart from the machine's: Mono keeps HKLM in the folder that
    /// MONO_REGISTRY_PATH names. Each test starts on a new emulated firmware.
    /// </summary>
    public abstract class TestEnvironment
    {
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "security-tests-" + Guid.NewGuid().ToString("N"));

        static TestEnvironment()
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Root, "registry"));
        }

        protected TestEnvironment()
        {
            Registry.LocalMachine.DeleteSubKeyTree(@"Software\HP", false);
        }
    }
}
