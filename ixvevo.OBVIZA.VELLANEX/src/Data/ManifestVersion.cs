/*
 * Parses a dotted version string of up to four numeric parts and an optional trailing suffix, then
 * compares, equates and hashes versions by the four numbers alone. The constructor parses once,
 * and the private setters keep the values fixed afterwards. Suffix is used only by ToString, so
 * versions that differ only in suffix count as equal.
 */
using System;

namespace ixvevo.OBVIZA.VELLANEX.Data
{
    public class ManifestVersion : IComparable<ManifestVersion>
    {
        public int Major
        {
            get;
            private set;
        }

        public int Minor
        {
            get;
            private set;
        }

        public int Build
        {
            get;
            private set;
        }

        public int Private
        {
            get;
            private set;
        }

        public String Suffix
        {
            get;
            private set;
        }

        /// <summary>
        /// Parse errors are logged, not thrown. Any part set before the failure is kept, the rest
        /// stay 0, and Suffix may be null, which ToString prints as empty.
        /// </summary>
        public ManifestVersion(string version) {
            try { Parse(version); }
            catch (Exception e) { OBVIZA.VELLANEX.Logging.HpLogger.Log.Error("Error parsing version number: " + e.Message); }
        }

	    public override string ToString() {
		    return String.Format("{0}.{1}.{2}.{3}{4}", Major, Minor, Build, Private, Suffix);
	    }

        /// <summary>
        /// For "1.2.3rc1" the scan stops at 'r', so Suffix is "rc1" and "1.2.3" gives 1, 2 and 3,
        /// with Private left at 0.
        /// </summary>
        private void Parse(String version)
        {
            // Strip off any portion at the end of the string that isn't a number or a '.'
            for (int i = 0; i < version.Length; i++)
            {
                char c = version[i];
                if ((!Char.IsDigit(c)) && (c != '.'))
                {
                    Suffix = version.Substring(i);
                    version = version.Substring(0, i);
                    break; 
                }
            }

            String[] parts = version.Split('.');
            if (parts != null)
            {
                // An empty string, or one that starts with a non-digit, leaves parts[0] empty, so
                // Int32.Parse throws and the constructor catches it.
                Major = Int32.Parse(parts[0]);
                if (parts.Length > 1)
                {
                    Minor = Int32.Parse(parts[1]);
                    if (parts.Length > 2)
                    {
                        Build = Int32.Parse(parts[2]);
                        if (parts.Length > 3)
                        {
                            Private = Int32.Parse(parts[3]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fields are checked from Major to Private, and the first difference is returned, so 2.1
        /// against 1.9 gives 1. A null argument sorts lower.
        /// </summary>
        public int CompareTo(ManifestVersion version)
        {
            if (version == null)
                return 1;
            if (Major != version.Major)
                return Major - version.Major;
            if (Minor != version.Minor)
                return Minor - version.Minor;
            if (Build != version.Build)
                return Build - version.Build;
            if (Private != version.Private)
                return Private - version.Private;
            return 0;
        }

        public override bool Equals(object obj)
        {
            var rhs = obj as ManifestVersion;
            return rhs != null && CompareTo(rhs) == 0;
        }

        public override int GetHashCode()
        {
            // Suffix is left out, to match Equals. Each field is shifted by 8 bits, so values
            // above 255 overlap the next field's bits.
            return Major ^ (Minor << 8) ^ (Build << 16) ^ (Private << 24);
        }

        public static bool operator ==(ManifestVersion left, ManifestVersion right)
        {
            if ((object)left == null)
            {
                return (object)right == null;
            }
            return left.Equals(right);
        }

        public static bool operator !=(ManifestVersion left, ManifestVersion right)
        {
            return !(left == right);
        }

        /// <summary>
        /// left must not be null, since CompareTo is called on it; right may be null.
        /// </summary>
        public static bool operator <(ManifestVersion left, ManifestVersion right)
        {
            return left.CompareTo(right) < 0;
        }

        public static bool operator >(ManifestVersion left, ManifestVersion right)
        {
            return left.CompareTo(right) > 0;
        }
    }
}
