/*
 * Stores a license as string key/value pairs and turns it to and from a text form of alternating
 * key and value lines. That text is what LicenseSigner signs, and what LicenseVerifier parses back
 * into a License once a signature checks out. Dates are kept as whole seconds since 1970-01-01
 * UTC. Missing date fields read as MinValue or MaxValue, so a license without bounds is
 * open-ended. The Check methods compare a caller's date, version or binding key against the stored
 * fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Evtanix.CryptoLicense
{
    /// <summary>
    /// Represents a license
    /// </summary>
    public class License : Dictionary<string, string>
    {
        #region Licence fields

        public const string KEY_ID = "ID";

        /// <summary>
        /// Keys and values are separate namespaces, so KEY_TYPE sharing "T" with VALUE_TYPE_TRIAL
        /// does not collide; the same holds for KEY_CREATION and KEY_START.
        /// </summary>
        public const string KEY_TYPE = "T";
        public const string VALUE_TYPE_TRIAL = "T";
        public const string VALUE_TYPE_USER = "U";
        public const string VALUE_TYPE_COMPUTER = "C";
        public const string VALUE_TYPE_SITE = "S";
        public const string VALUE_TYPE_FLOATING = "F";
        public const string VALUE_TYPE_ENTERPRISE = "EN";

        public const string KEY_NUMBER = "NB";

        public const string KEY_CREATION = "C";
        public const string KEY_START = "S";
        public const string KEY_END = "E";

        public const string KEY_VERSION_START = "VS";
        public const string KEY_VERSION_END = "VE";

        public const string KEY_BINDING_KEY = "BK";

        public const string KEY_FIRSTNAME = "FN";
        public const string KEY_LASTNAME = "LN";
        public const string KEY_FULLNAME = "N";
        public const string KEY_EMAIL = "M";
        public const string KEY_PHONE = "P";
        public const string KEY_ADDRESS = "A";
        public const string KEY_ORGANIZATION = "O";

        #endregion

        public License()
            : base()
        {
        }

        public License(string String)
        {   
            this.String = String;
        }

        /// <summary>
        /// Gets or sets text representation of the license
        /// </summary>
        public string String
        {
            get
            {
                // Pairs are joined by single newlines with no trailing newline, in dictionary
                // enumeration order; {"ID":"7","T":"U"} becomes "ID\n7\nT\nU".
                var l = "";
                foreach (var fieldPair in this)
                {
                    // A pair equal to the first one can only be the first one, because keys are
                    // unique, so this test skips the separator exactly once.
                    if (!fieldPair.Equals(this.First()))
                        l += "\n";
                    l += fieldPair.Key + "\n";
                    l += fieldPair.Value;
                }
                return l;
            }

            set
            {
                // Entries are added on top of existing ones rather than replacing the dictionary,
                // and a repeated key keeps its last value. A value cannot contain a newline,
                // because each line holds one key or one value.
                string line = TextConverter.CrlfToLf(value);
                int feedIndex;
                do
                {
                    feedIndex = line.IndexOf("\n");
                    if (feedIndex == -1)
                        throw new Exception("Invalid license");
                    string key = line.Substring(0, feedIndex);
                    line = line.Substring(feedIndex + 1, (line.Length - (feedIndex + 1)));

                    // A key on the last line with no value after it, or empty input, is rejected.
                    if (line.Length <= 0)
                        throw new Exception("Invalid license");
                    feedIndex = line.IndexOf("\n");
                    // The final value may end without a newline.
                    if (feedIndex == -1)
                        feedIndex = line.Length;

                    string fieldValue = line.Substring(0, feedIndex);
                    if (feedIndex < line.Length)
                        line = line.Substring(feedIndex + 1, (line.Length - (feedIndex + 1)));
                    else
                        line = "";

                    this[key] = fieldValue;
                } while (line.Length > 0);
            }
        }

        /// <summary>
        /// Loads license from file
        /// </summary>
        public bool Load(string File)
        {
            try
            {
                // ASCII decoding turns any non-ASCII character into '?'.
                var text = System.IO.File.ReadAllText(File, Encoding.ASCII);
                String = text;
            }
            catch
            {
                // Entries parsed before a format error stay in the dictionary.
                return false;
            }
            return true;
        }

        /// <summary>
        /// Saves license to file
        /// </summary>
        public bool Save(string File)
        {
            try
            {
                System.IO.File.WriteAllText(File, String, Encoding.ASCII);
            }
            catch
            {
                return false;
            }
            return true;
        }

        public DateTime Creation
        {
            get
            {
                // long.Parse throws if the stored text is not an integer.
                if (ContainsKey(KEY_CREATION))
                    return new DateTime(CTimeToTicks(long.Parse(this[KEY_CREATION])), DateTimeKind.Utc);
                return DateTime.MinValue;
            }

            set
            {
                // MinValue means "not set", so assigning it deletes the field. The value's Kind is
                // not read: its ticks are taken as UTC.
                if (value == DateTime.MinValue)
                {
                    Remove(KEY_CREATION);
                    return;
                }
                this[KEY_CREATION] = TicksToCTime(value.Ticks).ToString();
            }
        }

        public DateTime ValidityStart
        {
            get
            {
                if (ContainsKey(KEY_START))
                    return new DateTime(CTimeToTicks(long.Parse(this[KEY_START])), DateTimeKind.Utc);
                return DateTime.MinValue;
            }

            set
            {
                if (value == DateTime.MinValue)
                {
                    Remove(KEY_START);
                    return;
                }
                this[KEY_START] = TicksToCTime(value.Ticks).ToString();
            }
        }

        public DateTime ValidityEnd
        {
            get
            {
                if (ContainsKey(KEY_END))
                    return new DateTime(CTimeToTicks(long.Parse(this[KEY_END])), DateTimeKind.Utc);
                return DateTime.MaxValue;
            }

            set
            {
                // MaxValue means "no end", so assigning it deletes the field.
                if (value == DateTime.MaxValue)
                {
                    Remove(KEY_END);
                    return;
                }
                this[KEY_END] = TicksToCTime(value.Ticks).ToString();
            }
        }

        /// <summary>
        /// Checks if specified date is in license validity period
        /// </summary>
        /// <returns>
        /// -1 if date is before start of validity period
        /// 0 if date is in validity period
        /// 1 if date is after end of validity period
        /// </returns>
        public int CheckDateValidity(DateTime Date)
        {
            // Both bounds are inclusive. A missing bound defaults to MinValue or MaxValue, so it
            // never rejects a date.
            if (Date < ValidityStart)
                return -1;
            else if (Date > ValidityEnd)
                return 1;
            else
                return 0;
        }

        /// <summary>
        /// Checks if specified version is in license supported version range
        /// </summary>
        /// <returns>
        /// -1 if version is before start of valid version range
        /// 0 if version is in valid version range
        /// 1 if version is after end of valid version range
        /// </returns>
        public int CheckVersionValidity(string Version)
        {
            // The start version is inclusive and the end version is exclusive. With VS "1.2" and
            // VE "2.0", "1.10" returns 0 because parts compare as numbers, and "2.0" returns 1.
            if (ContainsKey(KEY_VERSION_START) && VersionCompare(Version, this[KEY_VERSION_START]) < 0)
                return -1;
            else if (ContainsKey(KEY_VERSION_END) && VersionCompare(Version, this[KEY_VERSION_END]) >= 0)
                return 1;
            else
                return 0;
        }

        /// <summary>
        /// Checks if license matches specified binding key
        /// </summary>
        public bool CheckBindingValidity(string BindingKey)
        {
            // A license without a binding key accepts any binding key.
            if (ContainsKey(KEY_BINDING_KEY) && BindingKey != this[KEY_BINDING_KEY])
                return false;
            else
                return true;
        }

        private long CTimeToTicks(long CTime)
        {
            // There are 10,000,000 ticks per second, so a CTime of 86400 gives 1970-01-02 00:00:00
            // UTC.
            return (long)CTime * 10000000 + new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).Ticks;
        }

        private long TicksToCTime(long Ticks)
        {
            // Integer division drops any sub-second part.
            return (long)((Ticks - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).Ticks) / 10000000);
        }

        private int VersionCompare(string Version1, string Version2)
        {
            var tab1 = Version1.Split('.');
            var tab2 = Version2.Split('.');
            int i = 0;
            do
            {
                // Missing parts count as 0, so "1" equals "1.0"; int.Parse throws on a part that
                // is not a number.
                int num1 = i < tab1.Length ? int.Parse(tab1[i]) : 0;
                int num2 = i < tab2.Length ? int.Parse(tab2[i]) : 0;
                if (num1 < num2)
                    return -1;
                if (num1 > num2)
                    return 1;
                i++;
            } while (i < tab1.Length || i < tab2.Length);
            return 0;
        }
    }
}
