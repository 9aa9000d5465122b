/*
 * Validates and decodes a feature byte string of the form data.checksum, where the data part is a
 * run of two-character codes. Parse first checks the shape, then recomputes two checksum
 * characters from the data. It does this by running a table-driven CRC-8 over the characters
 * forward and then backward, and mapping each result into the checksum alphabet. Only if both
 * characters match the start of the checksum part does it split the data into pairs and look each
 * pair up in the feature table. ParseKeys and ParseValues are thin projections over Parse's
 * dictionary. The three static tables are only read, and every format problem is logged and ends
 * in an empty or partly filled dictionary instead of an exception.
 */
namespace ixvevo.OBVIZA.CPR.Helper
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using ixvevo.OBVIZA.CPR.Logging;

    /// <summary>
    /// Parse the feature byte data
    /// </summary>
    public static class FeatureByteParser
    {
        /// <summary>
        /// Attempts to parse the feature byte string and return a list of
        /// parsed feature byte codes and value combinations.
        /// </summary>
        /// <param name="featureByteString">string to parse</param>
        /// <returns>parsed featured code list in key:value pairs</returns>
        public static IDictionary<string,string> Parse(string featureByteString)
        {
            // Paired with the TraceOut call in the finally block below, so a call that reaches the
            // try block logs both entry and exit whether it succeeds or fails.
            HpLogger.Log.TraceIn();

            // This check runs before the try block, so a null argument is the one input error that
            // reaches the caller as an exception. Every format error found later is caught, logged
            // and swallowed.
            if (null == featureByteString)
            {
                // Callers of ParseKeys and ParseValues receive this same exception, because both
                // pass their argument straight to Parse.
                throw new ArgumentNullException(nameof(featureByteString));
            }

            // Created outside the try block so that the catch path can still return it. After a
            // failure it holds whatever entries were added before the exception, which is often
            // none.
            Dictionary<string, string> featureByteDictionary = new Dictionary<string, string>();

            // Every exception thrown inside this block is caught below, logged, and turned into a
            // normal return. Callers therefore cannot tell a malformed string from a valid one
            // that holds no codes, except by the empty result.
            try
            {
                // we need this check to compare the checksum with data later
                if (featureByteString.Length == 0 || !featureByteString.Contains('.'))
                {
                    // An empty string, or one with no dot, has no checksum part to compare with.
                    // It is rejected here before Split and the indexing into parts[1] below.
                    throw new FormatException("Feature byte is empty or incorrect format");
                }

                // Only parts[0] (data) and parts[1] (checksum) are used. In "5Ycw.AB.x" the
                // trailing ".x" is ignored, and so is any character after the first two of the
                // checksum part.
                string[] parts = featureByteString.Split('.');

                // Codes are exactly two characters, so the data length must be even. For example,
                // "5Yc.AB" has a three-character data part, gives 3 % 2 = 1, and is rejected. An
                // empty data part passes this test.
                if (1 == (parts[0].Length % 2))
                {
                    // Like every FormatException in this block, this one is caught by the outer
                    // catch, so the caller gets an empty dictionary rather than this exception.
                    throw new FormatException("Feature byte data part is not a multiple of two");
                }

                // The checksum covers only the data part, never the dot or the checksum part
                // itself. An empty data part, as in ".AB", comes back as two '\0' characters,
                // which cannot equal letters such as "AB".
                char[] checksum = Checksum(parts[0].ToCharArray());

                // compare if they are the same
                if (checksum[0] != parts[1][0] || checksum[1] != parts[1][1])
                {
                    // Thrown when either character differs, and the comparison is case-sensitive.
                    // A checksum part shorter than two characters, as in "5Ycw.A", never gets
                    // here: reading parts[1][1] throws IndexOutOfRangeException, which the outer
                    // catch logs the same way.
                    throw new FormatException("Feature byte checksum exception");
                }

                // Declared outside the inner try so that the loop below can use the array after
                // the try block ends.
                string[] featureCodes;
                // Any failure while splitting is rethrown as a FormatException with the original
                // exception kept as its inner exception. The outer catch then logs that wrapped
                // exception.
                try
                {
                    // Cuts the data into consecutive non-overlapping pairs. For "5Ycw" the range
                    // is 0..1, giving Substring(0, 2) = "5Y" and Substring(2, 2) = "cw". The codes
                    // keep their order in the string.
                    featureCodes = Enumerable
                        .Range(0, parts[0].Length / 2)
                        .Select(i => parts[0].Substring(i * 2, 2))
                        .ToArray();
                }
                catch (Exception ex)
                {
                    // The message carries the inner exception's text, so the log shows both the
                    // parse failure and its cause.
                    throw new FormatException("Could not parse the feature byte list:  " + ex.Message, ex);
                }

                // Runs only after the checksum has matched, so no entry is ever added for data
                // whose checksum failed.
                foreach (string featureCode in featureCodes)
                {
                    // Codes missing from the lookup table are still kept, with this empty value.
                    // ParseKeys reports them, and ParseValues drops them.
                    string featureValue = string.Empty;

                    // A case-sensitive lookup in the default string comparer, so "5Y" and "5y" are
                    // different codes. For example, "5Y" maps to "_VT_" and "cw" to "1_MIC".
                    if (s_FeatureByteLookupTable.ContainsKey(featureCode))
                    {
                        // The table is shared static data and is only read here. Parse never
                        // changes it.
                        featureValue = s_FeatureByteLookupTable[featureCode];
                    }

                    // Add throws ArgumentException on a repeated code. For "5Y5Y" with a matching
                    // checksum, the first "5Y" is stored, the second throws, and the catch returns
                    // the dictionary holding that one entry.
                    featureByteDictionary.Add(featureCode, featureValue);
                }
            }
            catch (Exception ex)
            {
                // Swallows the exception after logging it, so control falls through to the return
                // with whatever the dictionary holds so far.
                HpLogger.Log.Exception(ex, "VELLANEX Exception");
            }
            finally
            {
                // Runs on both the success path and the caught-failure path, closing the TraceIn
                // made at entry.
                HpLogger.Log.TraceOut();
            }

            // Never returns null. The result is empty for a malformed string or a failed checksum,
            // and holds one entry per code when parsing succeeds.
            return featureByteDictionary;
        }

        /// <summary>
        /// Attempts to parse the feature byte codes from the string.
        /// </summary>
        /// <param name="featureByteString">string to parse</param>
        /// <returns>feature byte codes</returns>
        public static IEnumerable<string> ParseKeys(this string featureByteString)
        {
            // An extension method, so it can be called as featureByteString.ParseKeys(). It
            // returns every code found, including unknown ones, and returns nothing when Parse
            // logged a format error.
            return Parse(featureByteString).Keys;
        }

        /// <summary>
        /// Attempts to parse the features byte values given
        /// </summary>
        /// <param name="featureByteString">string to parse</param>
        /// <returns>feature byte values</returns>
        public static IEnumerable<string> ParseValues(string featureByteString)
        {
            // Empty strings stand for codes missing from the table, so the filter keeps only the
            // values of known codes. Parse runs once, right away, while the Where filter is
            // applied lazily over the dictionary already built.
            return Parse(featureByteString).Values.Where(v => !string.IsNullOrWhiteSpace(v));
        }

        /// <summary>
        /// This is a hybrid implementation of a dual combined crc8 over the given input,
        /// computed once forward and once backward.  Each crc8 value is reduced modulo
        /// the checksum character count minus one to pick its checksum character.  If the result
        /// issues a CRC error it is likely due to the CRC-8 Lookup Table being modified from the
        /// original values.
        /// </summary>
        /// <param name="str">string of numbers to CRC-8 check for</param>
        /// <returns>dual crc8 checksum characters</returns>
        private static char[] Checksum(IReadOnlyList<char> str)
        {
            // Gives two characters: the first from the forward pass and the second from the
            // backward pass. Parse compares them in that order with parts[1][0] and parts[1][1].
            const int checksumLength = 2;

            // the crc is 2 bytes
            char[] returnValue = new char[checksumLength];
            // Element 1 is already '\0' from the array creation. So for empty input both returned
            // characters are '\0'.
            returnValue[0] = '\0';
            // Read once and used as the bound for both loops. The reversed copy has the same
            // count.
            int length = str.Count;

            // Count is never negative, so this test is true only for an empty list, which Parse
            // passes for a data part such as the one in ".AB".
            if (0 >= length)
            {
                // Returns before any table access, so an empty input never reaches the lookups.
                return returnValue;
            }

            // The reversed copy lets the second pass run the same table over the characters in the
            // opposite order. A palindrome gives equal forward and backward values, so it gives two equal
            // checksum characters.
            char[] reversedString = str.Reverse().ToArray();
            // Both running values start at zero, so the first step of each pass is a table lookup
            // of the first character's code itself.
            int forwardCrc = 0;
            // Kept separate from forwardCrc so the backward pass does not depend on the forward
            // result. The two checksum characters can then differ for the same data.
            int backwardCrc = 0;

            // move forward and backward over the byte sets and do the CRC calculation
            for (int i = 0; i < length; i++)
            {
                // The XOR result indexes a 256-entry table, so every character must have a code
                // below 256. A wider character throws IndexOutOfRangeException, which Parse
                // catches and logs. Each table value is a byte, so forwardCrc always stays in the range
                // 0 to 255.
                forwardCrc = s_Crc8LookupTable[(forwardCrc ^ str[i])];
            }

            // Walks the reversed copy from its start, which visits the original characters from
            // last to first. For "5Ycw" the order is 'w', 'c', 'Y', '5'.
            for (int i = 0; i < length; i++)
            {
                // The same range rule as the forward pass applies here: backwardCrc always stays in the
                // range 0 to 255.
                backwardCrc = s_Crc8LookupTable[(backwardCrc ^ reversedString[i])];
            }

            // The alphabet has 32 characters, so the index is forwardCrc % 31, which falls in the range
            // 0 to 30. For example, forwardCrc 200 gives 200 % 31 = 14, which is 'Q'. Because of this
            // modulo, the last alphabet character is never chosen.
            returnValue[0] = s_ChecksumAlphabet[forwardCrc % (s_ChecksumAlphabet.Length - 1)];
            // The second character uses the same mapping applied to the backward value. For
            // example, backwardCrc 31 gives index 0, which is 'A'.
            returnValue[1] = s_ChecksumAlphabet[backwardCrc % (s_ChecksumAlphabet.Length - 1)];

            // Both values go through the same modulo. For example, forwardCrc 27 gives index 27,
            // which is '4', and backwardCrc 62 gives 62 % 31 = 0, which is 'A', so the result is
            // "4A". Parse then accepts only a checksum part starting with "4A".
            return returnValue;
        }

        /// <summary>
        /// This list of characters used for the CRC values
        /// EXACT order is REQUIRED or CHECKSUM VALIDITY ERROR.
        /// </summary>
        private static readonly char[] s_ChecksumAlphabet = "ABDEFGHMNQRTYadefghmnqrty2345789".ToArray();

        /// <summary>
        /// Table to check the CRC
        /// </summary>
        private static readonly byte[] s_Crc8LookupTable =
        {
            0x00, 0x1B, 0x36, 0x2D, 0x6C, 0x77, 0x5A, 0x41, 0xD8, 0xC3, 0xEE, 0xF5, 0xB4, 0xAF, 0x82, 0x99,
            0xD3, 0xC8, 0xE5, 0xFE, 0xBF, 0xA4, 0x89, 0x92, 0x0B, 0x10, 0x3D, 0x26, 0x67, 0x7C, 0x51, 0x4A,
            0xC5, 0xDE, 0xF3, 0xE8, 0xA9, 0xB2, 0x9F, 0x84, 0x1D, 0x06, 0x2B, 0x30, 0x71, 0x6A, 0x47, 0x5C,
            0x16, 0x0D, 0x20, 0x3B, 0x7A, 0x61, 0x4C, 0x57, 0xCE, 0xD5, 0xF8, 0xE3, 0xA2, 0xB9, 0x94, 0x8F,
            0xE9, 0xF2, 0xDF, 0xC4, 0x85, 0x9E, 0xB3, 0xA8, 0x31, 0x2A, 0x07, 0x1C, 0x5D, 0x46, 0x6B, 0x70,
            0x3A, 0x21, 0x0C, 0x17, 0x56, 0x4D, 0x60, 0x7B, 0xE2, 0xF9, 0xD4, 0xCF, 0x8E, 0x95, 0xB8, 0xA3,
            0x2C, 0x37, 0x1A, 0x01, 0x40, 0x5B, 0x76, 0x6D, 0xF4, 0xEF, 0xC2, 0xD9, 0x98, 0x83, 0xAE, 0xB5,
            0xFF, 0xE4, 0xC9, 0xD2, 0x93, 0x88, 0xA5, 0xBE, 0x27, 0x3C, 0x11, 0x0A, 0x4B, 0x50, 0x7D, 0x66,
            0xB1, 0xAA, 0x87, 0x9C, 0xDD, 0xC6, 0xEB, 0xF0, 0x69, 0x72, 0x5F, 0x44, 0x05, 0x1E, 0x33, 0x28,
            0x62, 0x79, 0x54, 0x4F, 0x0E, 0x15, 0x38, 0x23, 0xBA, 0xA1, 0x8C, 0x97, 0xD6, 0xCD, 0xE0, 0xFB,
            0x74, 0x6F, 0x42, 0x59, 0x18, 0x03, 0x2E, 0x35, 0xAC, 0xB7, 0x9A, 0x81, 0xC0, 0xDB, 0xF6, 0xED,
            0xA7, 0xBC, 0x91, 0x8A, 0xCB, 0xD0, 0xFD, 0xE6, 0x7F, 0x64, 0x49, 0x52, 0x13, 0x08, 0x25, 0x3E,
            0x58, 0x43, 0x6E, 0x75, 0x34, 0x2F, 0x02, 0x19, 0x80, 0x9B, 0xB6, 0xAD, 0xEC, 0xF7, 0xDA, 0xC1,
            0x8B, 0x90, 0xBD, 0xA6, 0xE7, 0xFC, 0xD1, 0xCA, 0x53, 0x48, 0x65, 0x7E, 0x3F, 0x24, 0x09, 0x12,
            0x9D, 0x86, 0xAB, 0xB0, 0xF1, 0xEA, 0xC7, 0xDC, 0x45, 0x5E, 0x73, 0x68, 0x29, 0x32, 0x1F, 0x04,
            0x4E, 0x55, 0x78, 0x63, 0x22, 0x39, 0x14, 0x0F, 0x96, 0x8D, 0xA0, 0xBB, 0xFA, 0xE1, 0xCC, 0xD7
        };

        /// <summary>
        /// Lookup table for the feature byte codes and feature codes
        /// These values change ocassionally and must be updated.
        /// </summary>
        private static readonly IDictionary<string, string> s_FeatureByteLookupTable = new Dictionary<string, string>
        {
            { "5Y", "_VT_" },
            { "cw", "1_MIC" },
            { "fZ", "4KBDrw" },
            { "fc", "4MICS" },
            { "3B", "51Audio" },
            { "3C", "51Speakers" },
            { "gC", "A_FM" },
            { "ax", "Abril" },
            { "3D", "ACPwrFail=Auto" },
            { "3E", "ACPwrFail=Off" },
            { "3F", "ACPwrFail=On" },
            { "22", "ADACREL" },
            { "9X", "ADDon_SAS" },
            { "aT", "ADDon_SAS2" },
            { "3y", "ADO_PHO" },
            { "24", "ADPHOAL_FUL" },
            { "25", "ADPHOAL_STE" },
            { "26", "ADPHOEL" },
            { "hW", "AED" },
            { "d8", "AFO" },
            { "6y", "ALAMO" },
            { "cW", "AMDQ" },
            { "cq", "Android" },
            { "3w", "AOL_MN" },
            { "hA", "AoW" },
            { "5w", "ARC_MCV" },
            { "3j", "ARDY" },
            { "6a", "ATF_HAL.32" },
            { "6b", "ATF_HAL.64" },
            { "gH", "ATF_HAL.A64" },
            { "67", "ATF_OS.7" },
            { "a3", "ATF_OS.8" },
            { "bS", "ATF_OS.8_1" },
            { "gJ", "ATF_OS.C" },
            { "8X", "ATF_OS.EMB" },
            { "6E", "ATF_OS.FD" },
            { "gN", "ATF_OS.IOTECBB" },
            { "6D", "ATF_OS.LX" },
            { "8z", "ATF_OS.MP" },
            { "9M", "ATF_OS.POS" },
            { "8W", "ATF_OS.SRV" },
            { "dp", "ATF_OS.T" },
            { "68", "ATF_OS.V" },
            { "e6", "ATF_OS.WE10I" },
            { "bQ", "ATF_OS.WE8_1I" },
            { "br", "ATF_OS.WES8" },
            { "69", "ATF_OS.X" },
            { "7j", "ATF_PALT" },
            { "7z", "ATF_PALTc2" },
            { "7A", "ATF_PALTc3" },
            { "b6", "ATF_PALTc4" },
            { "dE", "AU_B_O" },
            { "dF", "AU_Bang_Ol" },
            { "94", "Aut" },
            { "27", "AV." },
            { "28", "AV.N15m" },
            { "29", "AV.N60d" },
            { "5F", "BBUY" },
            { "ec", "BCWebC" },
            { "5h", "BDr" },
            { "5j", "BDrw" },
            { "7C", "Beats" },
            { "4V", "BJH" },
            { "9S", "BLK" },
            { "9u", "BO_50C" },
            { "hM", "BO_ACPI_FGP" },
            { "cS", "BO_Alt_Chassis1" },
            { "cR", "BO_Alt_Fan_Cfg" },
            { "hz", "BO_AUSINGLE" },
            { "c2", "BO_DG" },
            { "bv", "BO_DISDOP" },
            { "bk", "BO_DRSE" },
            { "ew", "BO_ENAISST" },
            { "cY", "BO_HC" },
            { "cQ", "BO_Hi_Pwr_PSU" },
            { "bu", "BO_HiFan" },
            { "cH", "BO_HP_CPU" },
            { "hH", "BO_HSA_EVD" },
            { "eh", "BO_ISSTHid" },
            { "cy", "BO_KEY_BR" },
            { "ck", "BO_KEY_EU" },
            { "cm", "BO_KEY_JP" },
            { "hj", "BO_KEY_UK" },
            { "cj", "BO_KEY_US" },
            { "gF", "BO_KEY_US2" },
            { "hg", "BO_KILL_AUDIO" },
            { "dA", "BO_KILL_eMMC" },
            { "gk", "BO_KILL_VELLANEX" },
            { "ch", "BO_KILL_MCR" },
            { "hh", "BO_KILL_MICR" },
            { "ep", "BO_KILL_POL" },
            { "ga", "BO_kill_REC" },
            { "gm", "BO_KILL_SS3_DEMO" },
            { "cM", "BO_KILL_THUN" },
            { "bq", "BO_KILL_USB" },
            { "gy", "BO_KILL_WEBCAM" },
            { "dz", "BO_KILL_WIFI" },
            { "cg", "BO_KILL_XUSB" },
            { "gQ", "BO_LAN-WLAN" },
            { "cP", "BO_Lo_Pwr_PSU" },
            { "9K", "BO_LPT" },
            { "dP", "BO_NEL" },
            { "b8", "BO_NFCSup" },
            { "gw", "BO_NO_PPIS" },
            { "gS", "BO_NO_Smart" },
            { "gR", "BO_NO_TPM_PPIs" },
            { "8u", "BO_NOABS" },
            { "aF", "BO_NoBlue" },
            { "aE", "BO_NoNFC" },
            { "8w", "BO_NOTPM" },
            { "aZ", "BO_NoUpd" },
            { "dd", "BO_PBTN_F12" },
            { "dQ", "BO_SGX" },
            { "fA", "BO_Std_Pro" },
            { "gv", "BO_TEST_MODE" },
            { "aY", "BO_TPMHide" },
            { "fN", "BO_vPro_Upg" },
            { "g9", "BO_WOV" },
            { "jd", "BO_Zhan" },
            { "9H", "BOX_5GB" },
            { "9J", "BOX_UNL" },
            { "j7", "BTSTRS" },
            { "ct", "C_AIMA" },
            { "d9", "C_AIO_A" },
            { "da", "C_AIO_B" },
            { "db", "C_AIO_C" },
            { "5N", "C_AMA" },
            { "aj", "C_AMB" },
            { "b4", "C_AMBT" },
            { "dj", "C_AME" },
            { "9m", "C_AMR" },
            { "fH", "C_ANA" },
            { "96", "C_AND" },
            { "97", "C_ANT" },
            { "4t", "C_ARC" },
            { "c9", "C_ARCH" },
            { "c3", "C_ArchT" },
            { "5M", "C_ARE" },
            { "dt", "C_ARI" },
            { "fa", "C_ARIP" },
            { "6B", "C_ASH" },
            { "9k", "C_ATC" },
            { "cB", "C_BAC" },
            { "f8", "C_BAC2" },
            { "bf", "C_BAR" },
            { "dc", "C_BarP" },
            { "4s", "C_BC" },
            { "8Q", "C_BLA" },
            { "8T", "C_BLS" },
            { "cp", "C_BLT" },
            { "9P", "C_BOD" },
            { "9j", "C_BON" },
            { "c4", "C_Boome" },
            { "3e", "C_BRY" },
            { "8G", "C_CAB" },
            { "9f", "C_CAD" },
            { "9g", "C_CADW" },
            { "aG", "C_CAL" },
            { "df", "C_CAM" },
            { "ak", "C_CAP" },
            { "b5", "C_CAPT" },
            { "7x", "C_CAY" },
            { "7Z", "C_CGT" },
            { "8P", "C_CLE" },
            { "9n", "C_COL" },
            { "et", "C_Copa" },
            { "aV", "C_COS" },
            { "5D", "C_COY" },
            { "44", "C_DEC" },
            { "9q", "C_DECA" },
            { "a4", "C_DEV" },
            { "cK", "C_DHO" },
            { "9d", "C_DIE" },
            { "95", "C_DOD" },
            { "a5", "C_DOM" },
            { "bR", "C_DOMB" },
            { "cZ", "C_Dor" },
            { "d3", "C_DSK_A" },
            { "d4", "C_DSK_B" },
            { "d5", "C_DSK_C" },
            { "h2", "C_Dys" },
            { "hD", "C_DysP" },
            { "5R", "C_EAR" },
            { "hf", "C_EAS" },
            { "dv", "C_EDI" },
            { "gZ", "C_EDIS" },
            { "52", "C_EGL" },
            { "9p", "C_ELD" },
            { "8S", "C_ELL" },
            { "9t", "C_ELLP" },
            { "6A", "C_ELM" },
            { "9h", "C_ELW" },
            { "bd", "C_ENV" },
            { "be", "C_ENVP" },
            { "hd", "C_EVAN" },
            { "he", "C_EVANDG" },
            { "dn", "C_EVO" },
            { "eE", "C_Fan23" },
            { "eF", "C_Fan27" },
            { "gb", "C_FanDG" },
            { "eG", "C_FanX23" },
            { "4v", "C_FLX" },
            { "4w", "C_FLXR" },
            { "2Z", "C_GC" },
            { "4U", "C_GEO" },
            { "35", "C_GOB" },
            { "4x", "C_GW" },
            { "4y", "C_GWR" },
            { "bZ", "C_HAB" },
            { "aW", "C_HAG" },
            { "du", "C_HAL" },
            { "fC", "C_HAL2" },
            { "c8", "C_HIMA" },
            { "gA", "C_HOOKE" },
            { "85", "C_HUD" },
            { "b2", "C_HUO" },
            { "gc", "C_HUR" },
            { "eA", "C_HYP" },
            { "dZ", "C_ICE" },
            { "ef", "C_ICEA" },
            { "8U", "C_JAC" },
            { "5r", "C_JAN" },
            { "7w", "C_KAL" },
            { "8K", "C_KID" },
            { "8R", "C_LEC" },
            { "3x", "C_LEO" },
            { "4p", "C_LEOR" },
            { "5J", "C_LON" },
            { "c7", "C_Lugo" },
            { "5P", "C_M5" },
            { "7v", "C_M6" },
            { "9e", "C_M63D" },
            { "5s", "C_MAH" },
            { "4r", "C_MAR" },
            { "5C", "C_MAR2" },
            { "dh", "C_MARC" },
            { "dC", "C_MARCNT" },
            { "cE", "C_MER" },
            { "4X", "C_MERB" },
            { "4Y", "C_MERR" },
            { "4u", "C_MES" },
            { "8Z", "C_MIN" },
            { "9Q", "C_MIN2" },
            { "6X", "C_MMT" },
            { "32", "C_MOJ" },
            { "8M", "C_MOR" },
            { "gf", "C_MOSR238" },
            { "gg", "C_MOSR27" },
            { "gh", "C_MOSX238" },
            { "6W", "C_MSL" },
            { "a8", "C_NAX" },
            { "a7", "C_NEL" },
            { "h7", "C_NELS" },
            { "h8", "C_NELSDG" },
            { "h9", "C_NELSP" },
            { "4Z", "C_NEP" },
            { "5H", "C_NEP2" },
            { "ha", "C_NESS" },
            { "hb", "C_NESSDG" },
            { "hc", "C_NESSP" },
            { "gY", "C_NEW" },
            { "7u", "C_NIA" },
            { "ja", "C_NIC" },
            { "98", "C_NOR" },
            { "5k", "C_OPT" },
            { "dg", "C_OVE" },
            { "2Y", "C_PAL" },
            { "cx", "C_PALA" },
            { "cF", "C_PALAT" },
            { "83", "C_PAS" },
            { "cn", "C_PAT" },
            { "hr", "C_PERC" },
            { "hs", "C_PERTA" },
            { "c5", "C_Petra" },
            { "c6", "C_Petro" },
            { "6C", "C_PIN" },
            { "bM", "C_PIS" },
            { "5B", "C_PLU" },
            { "de", "C_PRI" },
            { "eB", "C_PRO" },
            { "f2", "C_PRO195" },
            { "ht", "C_PRO195_14" },
            { "f3", "C_PRO215" },
            { "f4", "C_PRO238" },
            { "gj", "C_PRO238-2" },
            { "fU", "C_ProDG" },
            { "j3", "C_Ra238_ID1" },
            { "hS", "C_RADO238ID1" },
            { "hT", "C_RADO238ID2" },
            { "j8", "C_RADO238ID3" },
            { "hU", "C_RADO27ID1" },
            { "hV", "C_RADO27ID2" },
            { "j9", "C_RADO27ID3" },
            { "ey", "C_RAZ" },
            { "fW", "C_RAZR2" },
            { "dw", "C_RED" },
            { "63", "C_RHI" },
            { "2X", "C_SAF" },
            { "eR", "C_SCH27" },
            { "eS", "C_SCH34" },
            { "dk", "C_SEN" },
            { "36", "C_SEU" },
            { "4n", "C_SEUR" },
            { "7t", "C_SHA" },
            { "ex", "C_SHA2" },
            { "eC", "C_SHA2P" },
            { "7r", "C_SHASTA" },
            { "e4", "C_Shave" },
            { "fV", "C_Shave3" },
            { "es", "C_SHAVE5U" },
            { "j2", "C_ShDG" },
            { "ixvevo", "C_SHI215" },
            { "hq", "C_SHI238" },
            { "92", "C_SMA" },
            { "5T", "C_SPA" },
            { "8N", "C_STA" },
            { "bb", "C_STAR2" },
            { "dD", "C_SUN" },
            { "dJ", "C_SUNNT" },
            { "e5", "C_SUP" },
            { "hm", "C_SYR215" },
            { "hn", "C_SYR238" },
            { "eD", "C_TES" },
            { "dm", "C_TIM" },
            { "7y", "C_TON" },
            { "f9", "C_TWI" },
            { "ff", "C_TYH" },
            { "4q", "C_VEN" },
            { "5E", "C_VEN2" },
            { "av", "C_VES" },
            { "ds", "C_VIK" },
            { "e3", "C_VIKP" },
            { "5m", "C_VIR" },
            { "5S", "C_WHI" },
            { "bc", "C_WIL" },
            { "am", "C_XIA20" },
            { "an", "C_XIA215" },
            { "64", "C_YAN" },
            { "ee", "C4PO" },
            { "bz", "CC_BLK" },
            { "bB", "CC_BLU" },
            { "bF", "CC_Gra" },
            { "bC", "CC_PUR" },
            { "bD", "CC_RED" },
            { "bE", "CC_Sil" },
            { "bA", "CC_WHI" },
            { "3G", "CD-RW" },
            { "5c", "CDS_D" },
            { "5b", "CDS_E" },
            { "5d", "CDS_P" },
            { "3H", "Chan=CTO" },
            { "3J", "Chan=Refurb" },
            { "3K", "Chan=Retail" },
            { "dY", "COMPACT" },
            { "aU", "Constrain_1" },
            { "eK", "Constrain_2" },
            { "f5", "Constrain_3" },
            { "f6", "Constrain_4" },
            { "f7", "Constrain_5" },
            { "fy", "Constrain_6" },
            { "fz", "Constrain_7" },
            { "4g", "COR_SNAP" },
            { "d7", "CPPP" },
            { "fQ", "CPPP_DAIO" },
            { "3M", "CPUFan=Off" },
            { "3N", "CPUFan=On" },
            { "hk", "CRD" },
            { "7S", "CT.AIO" },
            { "7T", "CT.MT" },
            { "aw", "CT.NB" },
            { "bT", "CT.TAB" },
            { "bY", "CT.TC" },
            { "bV", "CTS_CONV" },
            { "bW", "CTS_DET" },
            { "bU", "CTS_Ultra" },
            { "eg", "DEMO" },
            { "cs", "Diags_32" },
            { "cr", "Diags_64" },
            { "az", "Director" },
            { "6t", "DIS_HKEY" },
            { "6z", "DIS_USBP" },
            { "6s", "DIS_USBP1" },
            { "6g", "DIS_USBP10" },
            { "6f", "DIS_USBP11" },
            { "6e", "DIS_USBP12" },
            { "6d", "DIS_USBP13" },
            { "6c", "DIS_USBP14" },
            { "6r", "DIS_USBP2" },
            { "6q", "DIS_USBP3" },
            { "6p", "DIS_USBP4" },
            { "6n", "DIS_USBP5" },
            { "6m", "DIS_USBP6" },
            { "6k", "DIS_USBP7" },
            { "6j", "DIS_USBP8" },
            { "6h", "DIS_USBP9" },
            { "65", "DISCS" },
            { "fP", "DL_FW" },
            { "2V", "DLED" },
            { "j6", "DPK_ADV" },
            { "hG", "DPK_APAC" },
            { "gP", "DPK_CBB16" },
            { "dT", "DPK_Entry" },
            { "ej", "DPK_GIFT" },
            { "fe", "DPK_GIFT_BTS16" },
            { "dX", "DPK_High-End" },
            { "hF", "DPK_IDPPP" },
            { "eH", "DPK_India" },
            { "hw", "DPK_IPPP" },
            { "dM", "DPK_KP" },
            { "g4", "DPK_LTSB16" },
            { "eT", "DPK_MSNA_STD" },
            { "eb", "DPK_ONED" },
            { "e9", "DPK_PSEA" },
            { "dN", "DPK_SEA" },
            { "fM", "DPK_SLG" },
            { "dS", "DPK_Step-up" },
            { "e8", "DPK_STI" },
            { "ek", "DPK_STR" },
            { "dR", "DPK_Value" },
            { "dU", "DPK_W10" },
            { "ce", "DPK_W81" },
            { "fj", "DPK_WKS" },
            { "h5", "DPK_WKS2" },
            { "bX", "DR_Co" },
            { "ad", "DSKP" },
            { "b3", "DTSSP" },
            { "b7", "DTSSS" },
            { "5z", "DTV" },
            { "3v", "DVDP_DLX" },
            { "43", "DVDP_HDLX" },
            { "42", "DVDP_HSTD" },
            { "3u", "DVDP_STD" },
            { "3P", "DVDr" },
            { "3Q", "DVDRW" },
            { "bJ", "E-BDr" },
            { "bK", "E-BDrw" },
            { "bG", "E-DVDr" },
            { "bH", "E-DVDRW" },
            { "fx", "E-WireChar" },
            { "3q", "ELAKE" },
            { "57", "EMD" },
            { "aS", "EmMA" },
            { "gz", "En_INUNIT" },
            { "3z", "EN_RAID" },
            { "2a", "ENCBRIT" },
            { "aB", "Estar" },
            { "au", "FAST" },
            { "eZ", "FCWebC" },
            { "gr", "FONT125" },
            { "gq", "FONT125W7" },
            { "ea", "FONT150" },
            { "gn", "FONT150W7" },
            { "er", "FONT200" },
            { "gp", "FONT200W7" },
            { "dV", "FONT250" },
            { "9x", "FORCEMBR" },
            { "4j", "FPA=H" },
            { "4k", "FPA=HM" },
            { "4m", "FPA=HML" },
            { "4h", "FPA=None" },
            { "7d", "FreeDOS" },
            { "2b", "FW." },
            { "2c", "FW.N60d" },
            { "82", "Game_0" },
            { "bp", "GAME_HDD" },
            { "bn", "GAME_SSD" },
            { "4J", "GG_AUD" },
            { "5y", "GMSF" },
            { "g2", "GPIO_NonG" },
            { "ap", "GPT" },
            { "9y", "GPTIFPOSSIBLE" },
            { "8H", "GRAPHICS_CARD" },
            { "8J", "GRAPHICS_LESS" },
            { "g3", "HDD" },
            { "4W", "HDMI" },
            { "4z", "HDR" },
            { "4M", "HDrBDr" },
            { "56", "HDrBDrSM" },
            { "4N", "HDrBDrw" },
            { "4K", "HDrw" },
            { "66", "HEPS" },
            { "hZ", "HEVC" },
            { "ca", "HOPS" },
            { "hN", "HP_SRSS" },
            { "6K", "HPPA" },
            { "6G", "HPPM" },
            { "hK", "HPstrack" },
            { "j4", "HPSureview" },
            { "gd", "HPWW" },
            { "5x", "HSLI" },
            { "aP", "HVNaAc" },
            { "7B", "HWD_GMPP" },
            { "5n", "ILIP" },
            { "en", "IND10PRO" },
            { "em", "IND10TC" },
            { "d2", "IND8PRO" },
            { "dG", "IND8TC" },
            { "7Y", "IntSPK" },
            { "e7", "INUNI" },
            { "2d", "IS." },
            { "3n", "IS.M15m" },
            { "6F", "IS.M60d" },
            { "2e", "IS.N15m" },
            { "34", "IS.N1y" },
            { "3k", "IS.N24m" },
            { "2f", "IS.N3y" },
            { "33", "IS.N60d" },
            { "3A", "IS.N6m" },
            { "5e", "IS.X15m" },
            { "9r", "IS.X36m" },
            { "8A", "IS_M1y" },
            { "cu", "IS_M2y" },
            { "cb", "IS_M30d" },
            { "cv", "IS_M3y" },
            { "7n", "IS_M60d" },
            { "cc", "IS_M6m" },
            { "gV", "IS_M90d" },
            { "ag", "IS_MSE" },
            { "8B", "Is_N1y" },
            { "8C", "Is_N60d" },
            { "ay", "JBOD" },
            { "59", "JW1" },
            { "5a", "JW2" },
            { "58", "JWK" },
            { "93", "JWord" },
            { "cG", "KBD_Blue" },
            { "3b", "KBDRV" },
            { "5K", "KBDRV2" },
            { "8F", "KBDRV3" },
            { "eu", "KBDRV4" },
            { "gW", "KBDRV5" },
            { "5t", "KBOSD" },
            { "aJ", "LEDID13" },
            { "eJ", "LEDID16" },
            { "3R", "LegacyFloppy=No" },
            { "3S", "LegacyFloppy=Yes" },
            { "5W", "LPS5" },
            { "3m", "LScribe" },
            { "9s", "LX_Free" },
            { "dH", "LX_NeoKy" },
            { "7b", "LX_RF" },
            { "7c", "LX_SLED" },
            { "9T", "LX_UBU" },
            { "cX", "LX_UBU_KY" },
            { "ed", "M2" },
            { "cT", "M2Data" },
            { "cA", "M2Pri" },
            { "dB", "M2RAID0" },
            { "4b", "MDVD_B" },
            { "39", "MDVD_DLX" },
            { "4a", "MDVD_P" },
            { "38", "MDVD_STD" },
            { "gX", "MFDP" },
            { "hx", "MIX" },
            { "gu", "MOSTCO" },
            { "cd", "mSATA" },
            { "9A", "MSC.120" },
            { "a2", "MSC.16" },
            { "a6", "MSC.32" },
            { "6Q", "MSC.64" },
            { "9Z", "MSC.8" },
            { "6R", "MSC.80" },
            { "9w", "MSC.GPT" },
            { "6S", "MSC.HD" },
            { "2h", "MSDME_DLX" },
            { "2j", "MSDME_STD" },
            { "3c", "MSENC" },
            { "2m", "MSMON_DLX" },
            { "2n", "MSMON_STD" },
            { "fT", "MSVL" },
            { "54", "MUV_B" },
            { "53", "MUV_F" },
            { "9v", "MyRoom" },
            { "aQ", "NaAc" },
            { "55", "NCO1y" },
            { "8x", "NetClone" },
            { "bt", "NFCI2C" },
            { "bs", "NFCUART" },
            { "9Y", "NO_ADDon_SAS" },
            { "6u", "NO_F5" },
            { "6Y", "NO_INSTALL" },
            { "8y", "NODMIC" },
            { "8v", "NOFVE" },
            { "6v", "NOHT" },
            { "aM", "NoINSpk" },
            { "gx", "NotMLGM_GM" },
            { "3Z", "NR" },
            { "aq", "OA3" },
            { "fk", "OCULUS" },
            { "4T", "OCUR" },
            { "dx", "OHR_KUMO" },
            { "fD", "OLED" },
            { "fY", "Optcache" },
            { "3Y", "OS=LX" },
            { "3X", "OS=MSV" },
            { "6x", "OS=XP" },
            { "8D", "OTP" },
            { "7h", "P_120R" },
            { "9W", "P_160R" },
            { "7e", "P_2-5-3" },
            { "aR", "P_200R" },
            { "eN", "P_250" },
            { "eQ", "P_250R" },
            { "9N", "P_4_6" },
            { "7f", "P_5-5" },
            { "7g", "P_60R" },
            { "eP", "P250R" },
            { "4P", "P2G_STD" },
            { "eU", "PAN19_5" },
            { "eV", "PAN21_5" },
            { "eW", "PAN23_8" },
            { "eX", "PAN27" },
            { "eY", "PAN34" },
            { "h3", "PC_OWE" },
            { "jb", "PC_OWE2" },
            { "hy", "PC_OWEU32GB" },
            { "h6", "PC_OWR" },
            { "h4", "PC_OWV" },
            { "jc", "PC_OWV2" },
            { "hQ", "PC_PSTF128GBO" },
            { "hP", "PC_PSTF64GB" },
            { "gs", "PC_SBUCKS" },
            { "hR", "PC_SNTE" },
            { "7X", "PCBR.CPQ" },
            { "7W", "PCBR.HP" },
            { "3V", "PCBRAND=Pavilion" },
            { "3W", "PCBRAND=Presario" },
            { "d6", "Pen" },
            { "hu", "PEN_BT" },
            { "7Q", "PLT.NTO" },
            { "7R", "PLT.TOU" },
            { "4Q", "PP_STD" },
            { "5A", "PROD_COHO" },
            { "37", "PROD_COROFF" },
            { "3s", "PROD_CORPAI" },
            { "3r", "PROD_CORPHO" },
            { "fn", "PROD_MSOFF365_EM_LB" },
            { "fm", "PROD_MSOFF365_MA_LB" },
            { "fR", "PROD_MSOFF365_OPP_LB" },
            { "cJ", "PROD_MSOFF365PERS" },
            { "2q", "PROD_MSOFFBAS" },
            { "7p", "PROD_MSOFFESS" },
            { "6H", "PROD_MSOFFHB" },
            { "fE", "PROD_MSOFFHB16" },
            { "ft", "PROD_MSOFFHB16_EU_LB" },
            { "fu", "PROD_MSOFFHB16_ROW_LB" },
            { "fq", "PROD_MSOFFHO365_EM_LB" },
            { "fp", "PROD_MSOFFHO365_MA_LB" },
            { "4H", "PROD_MSOFFHS" },
            { "fg", "PROD_MSOFFHS16_CH_LB" },
            { "fs", "PROD_MSOFFHS16_EM_LB" },
            { "fh", "PROD_MSOFFHS16_IN_LB" },
            { "gK", "PROD_MSOFFHS16_KR_LB" },
            { "fr", "PROD_MSOFFHS16_MA_LB" },
            { "4S", "PROD_MSOFFHST" },
            { "fv", "PROD_MSOFFP16_EU_LB" },
            { "fw", "PROD_MSOFFP16_ROW_LB" },
            { "4F", "PROD_MSOFFPER" },
            { "fF", "PROD_MSOFFPER16" },
            { "dr", "PROD_MSOFFPRE" },
            { "3f", "PROD_MSOFFPRO" },
            { "fG", "PROD_MSOFFPRO16" },
            { "2r", "PROD_MSOFFSBE" },
            { "6J", "PROD_MSOFFSTA" },
            { "4E", "PROD_MSOPPT" },
            { "5g", "PROD_MSRDY" },
            { "2s", "PROD_MSWE" },
            { "2T", "PROD_MSWORD" },
            { "2S", "PROD_MSWORKS" },
            { "2t", "PROD_MSWS" },
            { "4R", "PS_DLX" },
            { "aD", "PShift" },
            { "7k", "PT_CRED" },
            { "9B", "PT_FARE" },
            { "7m", "PT_PROT" },
            { "2Q", "QUIF_DLX" },
            { "2P", "QUIF_NUE" },
            { "2R", "QUIF_PRE" },
            { "bx", "R_AMZ" },
            { "g7", "R_BBPCol" },
            { "gB", "R_BBYBL" },
            { "g8", "R_Cloud" },
            { "9C", "R_CostCo" },
            { "gt", "R_CTO" },
            { "gD", "R_DIX" },
            { "hB", "R_EE" },
            { "gU", "R_ELKJOP" },
            { "eM", "R_ENTRDY" },
            { "cf", "R_FNAC" },
            { "bg", "R_MIC" },
            { "hC", "R_Optus" },
            { "2W", "R_PPR" },
            { "g5", "R_QVC" },
            { "aN", "R_SAM" },
            { "e2", "R_SE" },
            { "hJ", "R_sprint" },
            { "bh", "R_STD" },
            { "g6", "R_target" },
            { "by", "R_TMO" },
            { "hv", "R_Veri" },
            { "ez", "R_VR" },
            { "3a", "R_WM" },
            { "62", "R_ZHRPC" },
            { "6T", "RAID_0" },
            { "j5", "Raid_0_NVME" },
            { "8q", "RAID_0DATA" },
            { "6U", "RAID_1" },
            { "ge", "Raid_1_NVME" },
            { "8g", "RAID_10" },
            { "8t", "RAID_10DATA" },
            { "8r", "RAID_1DATA" },
            { "6V", "RAID_5" },
            { "8s", "RAID_5DATA" },
            { "aX", "RAID_NONE" },
            { "9c", "Raid_OnBoard" },
            { "4c", "RC_B" },
            { "4d", "RC_C" },
            { "4e", "RC_P" },
            { "5f", "REGOFR" },
            { "5Q", "RMCO" },
            { "ah", "RMCO3K" },
            { "2v", "RN_DLX" },
            { "2w", "RN_STD" },
            { "2y", "RP_PLS" },
            { "2z", "RP_STD" },
            { "3d", "S_AOL" },
            { "hY", "S_Mode" },
            { "8a", "SAS1" },
            { "8b", "SAS2" },
            { "8c", "SAS3" },
            { "8d", "SAS4" },
            { "8e", "SAS5" },
            { "8f", "SAS6" },
            { "4C", "SATA=AHCI" },
            { "4D", "SATA=IDE" },
            { "4B", "SATA=RAID" },
            { "8h", "SATA1" },
            { "8j", "SATA2" },
            { "8k", "SATA3" },
            { "8m", "SATA4" },
            { "8n", "SATA5" },
            { "8p", "SATA6" },
            { "2A", "SBKUP" },
            { "dW", "SCH_EDU" },
            { "3h", "SDMED_DLX" },
            { "3g", "SDMED_PLS" },
            { "af", "SED" },
            { "7K", "SEG.CON" },
            { "7H", "SEG.ENT" },
            { "aH", "SEG.PRM" },
            { "7V", "SEG.RPS" },
            { "7J", "SEG.SBSO" },
            { "ac", "SEG.TC" },
            { "7U", "SEG.WKS" },
            { "2U", "SFCHK" },
            { "6M", "Sky" },
            { "hE", "SkypeRS" },
            { "gT", "SL.AIO" },
            { "7P", "SL.BUD" },
            { "fd", "SL.GAM" },
            { "7M", "SL.MAI" },
            { "7N", "SL.PRE" },
            { "89", "SLIC_HO" },
            { "84", "SMCOV" },
            { "aA", "SoundE" },
            { "5p", "SP.0" },
            { "5q", "SP.1" },
            { "eq", "Sprout" },
            { "2C", "SPY_BAS" },
            { "2D", "SPY_PRO" },
            { "9z", "SRS" },
            { "ae", "SRSPro" },
            { "b9", "SRT" },
            { "9V", "SSDCache" },
            { "bw", "SST" },
            { "aC", "STY" },
            { "5G", "SW_AIO" },
            { "5X", "SW_MACPQ" },
            { "5u", "SW_Main" },
            { "5v", "SW_Perf" },
            { "5Z", "SW_SMB" },
            { "8E", "Sync" },
            { "cU", "TAB9" },
            { "cV", "TABDET10" },
            { "bN", "TBT" },
            { "gM", "TPM_FIPS140" },
            { "fK", "TPM1_2" },
            { "fJ", "TPM2_0" },
            { "5U", "TS_BAS" },
            { "5V", "TS_VIN" },
            { "4A", "TVApp" },
            { "aK", "TVExt" },
            { "ba", "TvExt2" },
            { "3T", "TVout=NTSC" },
            { "3U", "TVout=PAL" },
            { "4f", "TVTUNER" },
            { "7q", "USB_Speaker" },
            { "6P", "V_fox" },
            { "gG", "V_Health" },
            { "6N", "V_xp" },
            { "9R", "VIPA" },
            { "ev", "VOOPP" },
            { "47", "Vos.B" },
            { "9D", "VOS.CE6" },
            { "9E", "VOS.CE7" },
            { "at", "Vos.CH" },
            { "gE", "Vos.CL" },
            { "8Y", "VOS.EMBPOS" },
            { "45", "Vos.H" },
            { "as", "Vos.ML" },
            { "46", "Vos.P" },
            { "9a", "VOS.PRMSRV" },
            { "49", "Vos.S" },
            { "ar", "Vos.SL" },
            { "99", "VOS.STDSRV" },
            { "cD", "VOS.STU" },
            { "48", "Vos.U" },
            { "9b", "VOS.VOLSRV" },
            { "bj", "VOS.WE8" },
            { "9G", "VOS.WES09" },
            { "9F", "VOS.WES7" },
            { "hX", "VOS.WKS" },
            { "7G", "W100" },
            { "6Z", "W110" },
            { "87", "W110s" },
            { "72", "W111" },
            { "73", "W220" },
            { "88", "W220s" },
            { "cz", "W221" },
            { "7F", "W222" },
            { "7E", "W300" },
            { "9U", "W310" },
            { "74", "W311" },
            { "75", "W330" },
            { "7D", "W331" },
            { "7a", "W333" },
            { "76", "W333L" },
            { "77", "W444" },
            { "8V", "W500" },
            { "78", "W555" },
            { "fS", "W7BM" },
            { "86", "W90900" },
            { "79", "W909090" },
            { "cC", "WBing" },
            { "dy", "WBing15" },
            { "2F", "WC_PLT" },
            { "2G", "WC_STD" },
            { "2J", "WD_DLX" },
            { "2K", "WD_FUL" },
            { "2M", "WD_SE" },
            { "7s", "WebCam" },
            { "fb", "WebcamHid" },
            { "a9", "WES2009" },
            { "aa", "WES7E" },
            { "ab", "WES7P" },
            { "bm", "WiDi" },
            { "cN", "WIMBoot" },
            { "bP", "WIN8_X" },
            { "dq", "WINT_X" },
            { "3t", "WISP" },
            { "6w", "WOLS5" },
            { "fX", "WWAN" },
            { "3p", "ZFR" },
            { "dK", "ZMo" }
        };
    }
}
