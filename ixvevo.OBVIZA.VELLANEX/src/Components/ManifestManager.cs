/*
 * Reads manifests through the dynamic XML helper and writes them as the manifest's string form,
 * using UTF-8 for both byte conversions.
 */
using System.IO;
using System.Text;
using ixvevo.OBVIZA.VELLANEX.Data;
using ixvevo.OBVIZA.VELLANEX.Helper;

namespace ixvevo.OBVIZA.VELLANEX.Components
{
    public sealed class ManifestManager : IManifestManager
    {
        public ManifestObject Read(string filepath)
        {
            return new ManifestObject(DynamicXml.FromFile(new FileInfo(filepath)));
        }

        public ManifestObject Read(byte[] contents)
        {
            // Bytes are taken as UTF-8 text, the same encoding that Write produces.
            return new ManifestObject(DynamicXml.FromString(Encoding.UTF8.GetString(contents)));
        }

        public byte[] Write(ManifestObject manifestObject)
        {
            return Encoding.UTF8.GetBytes(manifestObject.ToString());
        }

        public void Write(ManifestObject manifestObject, string filepath)
        {
            // Any existing file is deleted first and then replaced by the manifest's string form.
            if (File.Exists(filepath))
            {
                File.Delete(filepath);
            }
            File.WriteAllText(filepath, manifestObject.ToString());
        }
    }
}
