/*
 * Holds a signed license as compact Base64 text led by a type letter. Both setters strip the
 * header, footer and all whitespace, so pasted, wrapped or file text reduces to the same compact
 * form. FormatedString reverses this for display and Save by adding the header and footer and
 * breaking lines every 64 characters. LicenseType reads the first character of the compact form.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Evtanix.CryptoLicense
{
    /// <summary>
    /// Represents a signed license
    /// </summary>
    public class SignedLicense
    {
        private const string m_header = "----- BEGIN LICENSE KEY -----";
        private const string m_footer = "----- END LICENSE KEY -----";
        private const int m_lineLenght = 64;

        private string m_signature;

        /// <summary>
        /// Gets or sets text representation of the signed license
        /// </summary>
        public string String
        {
            get
            {
                return m_signature;
            }

            set
            {
                // The header and footer are removed before whitespace, because both contain spaces
                // and would no longer match once those were stripped.
                m_signature = RemoveWhitespace(RemoveHeaderAndFooter(value));
            }
        }

        /// <summary>
        /// Gets or sets formated text representation of the signed license
        /// </summary>
        public string FormatedString
        {
            get
            {
                return AddHeaderAndFooter(InsertLineBreaks(m_signature));
            }

            set
            {
                m_signature = RemoveWhitespace(RemoveHeaderAndFooter(value));
            }
        }

        /// <summary>
        /// Gets the license type
        /// </summary>
        public LicenseType LicenseType
        {
            get 
            {
                // Throws IndexOutOfRangeException on an empty signature.
                return (LicenseType)String[0];
            }
        }

        public SignedLicense()
        {
        }

        /// <param name="FromFile">True: Indicates the signature is loaded from a file.
        /// False: Indicates the signature is already loaded.</param>
        public SignedLicense(string Signature, bool FromFile = false)
        {
            if (FromFile)
            {
                if (!Load(Signature))
                    throw new IOException("Invalid signed license file");
            }
            else
            {
                this.String = Signature;
            }
        }

        public bool Load(string File)
        {
            try
            {
                String = System.IO.File.ReadAllText(File, Encoding.ASCII);
            }
            catch
            {
                return false;
            }
            return true;
        }

        public bool Save(string File)
        {
            try
            {
                System.IO.File.WriteAllText(File, FormatedString, Encoding.ASCII);
            }
            catch
            {
                return false;
            }
            return true;
        }

        private string InsertLineBreaks(string String)
        {
            // "." does not match newlines, so a newline goes after every full 64-character run;
            // 130 characters give lines of 64, 64 and 2.
            return Regex.Replace(String, "(.{" + m_lineLenght.ToString() + "})", "$1\n");
        }

        private string RemoveWhitespace(string String)
        {
            // This also removes the carriage returns and blank lines left by formatting or
            // editors.
            return Regex.Replace(String, @"\s+", "");
        }

        private string AddHeaderAndFooter(string String)
        {
            return m_header + "\n" + String + "\n" + m_footer;
        }

        private string RemoveHeaderAndFooter(string String)
        {
            return String.Replace(m_header, "").Replace(m_footer, "");
        }
    }
}
