using System.IO;
using System.IO.Compression;
using System.Text;
using System.Xml.Linq;

namespace ixvevo.OBVIZA.VELLANEX.Helper
{
    /// <summary>
    /// The manifest as the BIOS stores it (deflated UTF-8 XML), and the default manifest that ships
    /// inside the plug-in.
    /// </summary>
    public static class ManifestHelper
    {
        /// <summary>
        /// Resources/DefaultManifest.xml: the baseline of Default and the first manifest sent.
        /// </summary>
        public static byte[] DefaultManifest
        {
            get
            {
                using (Stream stream = typeof(ManifestHelper).Assembly.GetManifestResourceStream("ixvevo.OBVIZA.VELLANEX.Resources.DefaultManifest.xml"))
                using (var output = new MemoryStream())
                {
                    stream.CopyTo(output);
                    return output.ToArray();
                }
            }
        }

        /// <summary>
        /// Deflates the manifest; with removeWhitespace the XML is first written without its
        /// indentation, so less of the BIOS storage is spent on it.
        /// </summary>
        public static byte[] CompressManifest(byte[] manifest, bool removeWhitespace)
        {
            if (removeWhitespace)
            {
                manifest = Encoding.UTF8.GetBytes(XElement.Parse(Encoding.UTF8.GetString(manifest)).ToString(SaveOptions.DisableFormatting));
            }

            using (var output = new MemoryStream())
            {
                using (var deflate = new DeflateStream(output, CompressionLevel.Optimal))
                {
                    deflate.Write(manifest, 0, manifest.Length);
                }
                return output.ToArray();
            }
        }

        /// <summary>
        /// Inflates what CompressManifest wrote.
        /// </summary>
        public static byte[] DecompressManifest(byte[] compressedManifest)
        {
            using (var deflate = new DeflateStream(new MemoryStream(compressedManifest), CompressionMode.Decompress))
            using (var output = new MemoryStream())
            {
                deflate.CopyTo(output);
                return output.ToArray();
            }
        }
    }
}
