/*
 * Builds a multi-line, human-readable summary of a license for display. It checks the license for
 * each optional field by key and adds one labelled line per field it finds, using localized label
 * strings. Owner fields go into one section and license fields into a second. Each section gets
 * its heading only when it has at least one line. The two sections are joined and trimmed, so a
 * license with none of these keys yields an empty string.
 */
using System;
using Evtanix.CryptoLicense;
using Evtanix.CryptoLicense.Gui.Strings;

namespace Evtanix.CryptoLicense.Gui
{
	/// <summary>
	/// Adds graphical support for Evtanix.CryptoLicense.
	/// </summary>
	public static class CryptoLicenseUtils
	{
		/// <summary>
		/// Format license information.
		/// </summary>
		/// <param name="License">License to format.</param>
		/// <returns>Formated license information.</returns>
		public static string FormatLicenseInfo(License License)
		{
			string owner = "";

			// A full name takes precedence, so first and last names are shown only when it is
			// absent.
			if (License.ContainsKey(License.KEY_FULLNAME))
			{
				owner += CryptoLicenseCsGui.IDS_NAME;
				owner += License[License.KEY_FULLNAME];
				owner += "\r\n";
			}
			else if (License.ContainsKey(License.KEY_FIRSTNAME) || License.ContainsKey(License.KEY_LASTNAME))
			{
				owner += CryptoLicenseCsGui.IDS_NAME;
				// The space is added even without a last name, leaving a trailing space on that
				// line.
				if (License.ContainsKey(License.KEY_FIRSTNAME))
					owner += License[License.KEY_FIRSTNAME] + " ";
				if (License.ContainsKey(License.KEY_LASTNAME))
					owner += License[License.KEY_LASTNAME];
				owner += "\r\n";
			}

			if (License.ContainsKey(License.KEY_ORGANIZATION))
				owner += CryptoLicenseCsGui.IDS_ORGANIZATION + License[License.KEY_ORGANIZATION] + "\r\n";

			if (License.ContainsKey(License.KEY_EMAIL))
				owner += CryptoLicenseCsGui.IDS_EMAIL + License[License.KEY_EMAIL] + "\r\n";

			if (License.ContainsKey(License.KEY_PHONE))
				owner += CryptoLicenseCsGui.IDS_PHONE_NUMBER + License[License.KEY_PHONE] + "\r\n";

			// The trailing blank line separates the owner section from the license section that
			// follows.
			if (owner != "")
				owner = CryptoLicenseCsGui.IDS_OWNER_INFO + "\r\n" + owner + "\r\n";

			// License
			string license = "";

			if (License.ContainsKey(License.KEY_ID))
				license += CryptoLicenseCsGui.IDS_LICENSE_ID + License[License.KEY_ID] + "\r\n";

			if (License.ContainsKey(License.KEY_TYPE))
			{
				// The count defaults to 1 when absent; int.Parse throws if the stored value is not
				// an integer.
				int nb = 1;
				if (License.ContainsKey(License.KEY_NUMBER))
					nb = int.Parse(License[License.KEY_NUMBER]);

				string type;

				// Trial and site types ignore the count, and an unrecognized type value adds no
				// line at all.
				if (License[License.KEY_TYPE] == License.VALUE_TYPE_TRIAL)
				{
					license += CryptoLicenseCsGui.IDS_LICENSE_TYPE + CryptoLicenseCsGui.IDS_LICENSE_TYPE_TRIAL + "\r\n";
				}
				else if (License[License.KEY_TYPE] == License.VALUE_TYPE_USER)
				{
					type = string.Format(CryptoLicenseCsGui.IDS_LICENSE_TYPE_USER, nb);
					license += CryptoLicenseCsGui.IDS_LICENSE_TYPE + type + "\r\n";
				}
				else if (License[License.KEY_TYPE] == License.VALUE_TYPE_COMPUTER)
				{
					type = string.Format(CryptoLicenseCsGui.IDS_LICENSE_TYPE_COMPUTER, nb);
					license += CryptoLicenseCsGui.IDS_LICENSE_TYPE + type + "\r\n";
				}
				else if (License[License.KEY_TYPE] == License.VALUE_TYPE_SITE)
				{
					license += CryptoLicenseCsGui.IDS_LICENSE_TYPE + CryptoLicenseCsGui.IDS_LICENSE_TYPE_SITE + "\r\n";
				}
				else if (License[License.KEY_TYPE] == License.VALUE_TYPE_FLOATING)
				{
					type = string.Format(CryptoLicenseCsGui.IDS_LICENSE_TYPE_FLOATING, nb);
					license += CryptoLicenseCsGui.IDS_LICENSE_TYPE + type + "\r\n";
				}
				else if (License[License.KEY_TYPE] == License.VALUE_TYPE_ENTERPRISE)
				{
					license += CryptoLicenseCsGui.IDS_LICENSE_TYPE + CryptoLicenseCsGui.IDS_LICENSE_TYPE_ENTERPRISE + "\r\n";
				}
			}

			if (License.ContainsKey(License.KEY_CREATION))
				license += CryptoLicenseCsGui.IDS_CREATION_DATE + License.Creation.ToLocalTime().ToLongDateString() + "\r\n";

			if (License.ContainsKey(License.KEY_START))
				license += CryptoLicenseCsGui.IDS_VALIDITY_START + License.ValidityStart.ToLocalTime().ToLongDateString() + "\r\n";

			if (License.ContainsKey(License.KEY_END))
				license += CryptoLicenseCsGui.IDS_VALIDITY_END + License.ValidityEnd.ToLocalTime().ToLongDateString() + "\r\n";

			if (License.ContainsKey(License.KEY_VERSION_START) || License.ContainsKey(License.KEY_VERSION_END))
			{
				// An open bound is shown as 0 or +∞, so a license with only an end of 3 prints
				// "[0, 3[".
				string vs = "0";
				string ve = "+∞";
				if (License.ContainsKey(License.KEY_VERSION_START))
					vs = License[License.KEY_VERSION_START];
				if (License.ContainsKey(License.KEY_VERSION_END))
					ve = License[License.KEY_VERSION_END];

				license += CryptoLicenseCsGui.IDS_VERSION_RANGE + "[" + vs + ", " + ve + "[\r\n";
			}

			if (license != "")
				license = CryptoLicenseCsGui.IDS_LICENSE_INFO + "\r\n" + license;

			// Trim drops the trailing line breaks; with only an email present, the result is the
			// owner heading followed by the email line.
			return (owner + license).Trim();
		}
	}
}
