using System;
using System.IO;
using System.Linq;
using ixvevo.OBVIZA.VELLANEX.Components;
using ixvevo.OBVIZA.VELLANEX.Console;
using ixvevo.OBVIZA.VELLANEX.Data;
using ixvevo.OBVIZA.VELLANEX.Helper;
using Xunit;

namespace Security.Tests.Vellanex
{
    /// <summary>
    /// The manifest's rules, on manifests the tests write.
    /// </summary>
    public class ManifestTests : VellanexFixture
    {
        /// <summary>
        /// Fixed ids so watch status can be read back by guid.
        /// </summary>
        private static readonly Guid A = new Guid("00000000-0000-0000-0000-00000000000a");
        private static readonly Guid B = new Guid("00000000-0000-0000-0000-00000000000b");

        /// <summary>
        /// A and B take the given watch status. C is fixed with two option groups. The mode sets
        /// both operationMode and repetitionRule, and an empty mode leaves them to the merge.
        /// </summary>
        private static string Manifest(string watchStatusA, string watchStatusB, string mode, string version = "2.0.0.0")
        {
            return $@"<manifest ver=""{version}""><info enableQuarantine=""true""><update updateFrequencyInHours=""12"" />
                <operationMode selected=""{mode}"" /><repetitionRule selected=""{mode}"" /></info>
                <watchedItems><group name=""G"" groupId=""g"">
                  <watchedItem guid=""{A}"" description=""A"" watchStatus=""{watchStatusA}"" />
                  <watchedItem guid=""{B}"" description=""B"" watchStatus=""{watchStatusB}"" installCheck=""1"" />
                  <watchedItem guid=""00000000-0000-0000-0000-00000000000c"" description=""C"" watchStatus=""1"">
                    <optionGroup><option guid=""00000000-0000-0000-0000-000000000001"" groupName=""One"" optionName=""On"" selected=""1"" /></optionGroup>
                    <optionGroup><option guid=""00000000-0000-0000-0000-000000000002"" groupName=""Two"" optionName=""On"" selected=""1"" /></optionGroup>
                  </watchedItem></group></watchedItems></manifest>";
        }

        [Fact]
        public void ViewModelTracksChangesDefaultsMergesAndSaves()
        {
            // Current manifest first, defaults second. A differs (1 against 2), so the model is
            // neither changed nor default.
            var manifest = new ManifestViewModel(Read(Manifest("1", "2", "high")), Read(Manifest("2", "2", "low")), null);
            Assert.False(manifest.HasChanged || manifest.IsDefault);

            manifest.ResetToDefault();
            Assert.True(manifest.HasChanged && manifest.IsDefault);
            Assert.Equal(OperationMode.low, manifest.OperationMode);

            // An empty mode keeps the low mode taken from the defaults. Watch status 1 reads as
            // selected.
            manifest.MergeSelection(Read(Manifest("1", "3", "")));
            Assert.Equal(OperationMode.low, manifest.OperationMode);
            Assert.Equal(RepetitionRule.low, manifest.RepetitionRule);
            Assert.True(Item(manifest, "A").IsSelected);

            // Among all categories only option One's guid ends in 1. Clearing it saves 0, while
            // Two keeps 1.
            Flatten(manifest).Single(c => c.Id.ToString().EndsWith("1")).IsSelected = false;
            var saved = manifest.ToManifestObject();
            Assert.Equal(1, saved.GetItemWatchStatus(A));
            Assert.Equal(3, saved.GetItemWatchStatus(B));
            // Items[2] is item C, the third watched item in group G.
            var options = ((WatchedItem)((Group)saved.Items.Single()).Items[2]).Items.Cast<OptionItem>();
            Assert.Equal(new[] { 0, 1 }, options.Select(o => o.Selected));

            var groupManifest = new ManifestViewModel(Read(Manifest("1", "1", "high")), Read(Manifest("2", "1", "low")), null);
            // Resetting group G applies the defaults to its items: A 2 (not selected) and B 1
            // (selected).
            Item(groupManifest, "G").ResetToDefault();
            Assert.False(Item(groupManifest, "A").IsSelected);
            Assert.True(Item(groupManifest, "B").IsSelected);
        }

        [Fact]
        public void ManifestSurvivesBytesFilesAndCompression()
        {
            var manager = new ManifestManager();
            var text = Manifest("1", "3", "high");
            var path = Path.Combine(Root, "manifest.xml");
            Directory.CreateDirectory(Root);
            // The file starts as two manifests back to back. Reading it back as one proves Write
            // replaces the content instead of appending.
            File.WriteAllText(path, text + text);

            manager.Write(manager.Read(manager.Write(Read(text))), path);
            Assert.Equal(Read(text).ToString(), manager.Read(path).ToString());

            var packed = ManifestHelper.CompressManifest(ManifestHelper.DefaultManifest, true);
            // Compression must actually shrink the default manifest.
            Assert.True(packed.Length < ManifestHelper.DefaultManifest.Length);
            Assert.Equal(manager.Read(ManifestHelper.DefaultManifest).ToString(), manager.Read(ManifestHelper.DecompressManifest(packed)).ToString());
        }

        [Fact]
        public void VersionsCompareByNumberAndKeepTheirSuffix()
        {
            var version = new ManifestVersion("1.2.10.4-beta");

            Assert.Equal("-beta", version.Suffix);
            Assert.Equal("1.2.10.4-beta", version.ToString());
            // Parts compare as numbers, so 10 beats 9. A shorter version like 1.2 sorts lower.
            Assert.True(version > new ManifestVersion("1.2.9.5") && new ManifestVersion("1.2") < version);
            // The suffix is kept in the text but ignored when comparing.
            Assert.True(version == new ManifestVersion("1.2.10.4"));
            // A null version reads as all zeros.
            Assert.Equal("0.0.0.0", new ManifestVersion(null).ToString());
            Assert.Equal("2.0.0.0", Read(Manifest("1", "1", "low")).Version.ToString());
        }
    }
}
