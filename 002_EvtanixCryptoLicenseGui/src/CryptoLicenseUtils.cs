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

			// "N" takes precedence over "FN"/"LN". With only "FN", the name keeps a trailing
			// space.
			if (License.ContainsKey("N"))
			{
				owner += CryptoLicenseCsGui.IDS_NAME;
				if (License.ContainsKey("N"))
					owner += License["N"];
				owner += "\r\n";
			}
			else if (License.ContainsKey("FN") || License.ContainsKey("LN"))
			{
				owner += CryptoLicenseCsGui.IDS_NAME;
				if (License.ContainsKey("FN"))
					owner += License["FN"] + " ";
				if (License.ContainsKey("LN"))
					owner += License["LN"];
				owner += "\r\n";
			}

			if (License.ContainsKey("O"))
				owner += CryptoLicenseCsGui.IDS_ORGANIZATION + License["O"] + "\r\n";

			if (License.ContainsKey("M"))
				owner += CryptoLicenseCsGui.IDS_EMAIL + License["M"] + "\r\n";

			if (License.ContainsKey("P"))
				owner += CryptoLicenseCsGui.IDS_PHONE_NUMBER + License["P"] + "\r\n";

			// The owner header and the blank separator line are added only when at least one owner
			// field was found.
			if (owner != "")
				owner = CryptoLicenseCsGui.IDS_OWNER_INFO + "\r\n" + owner + "\r\n";

			// License
			string license = "";

			if (License.ContainsKey("ID"))
				license += CryptoLicenseCsGui.IDS_LICENSE_ID + License["ID"] + "\r\n";

			if (License.ContainsKey("T"))
			{
				// The seat count defaults to 1 when "NB" is absent. A non-numeric "NB" makes
				// int.Parse throw.
				int nb = 1;
				if (License.ContainsKey("NB"))
					nb = int.Parse(License["NB"]);

				string start;

				// Only the trial, site and enterprise types ignore the seat count. An unknown "T"
				// value adds no type line.
				if (License["T"] == "T")
				{
					license += CryptoLicenseCsGui.IDS_LICENSE_TYPE + CryptoLicenseCsGui.IDS_LICENSE_TYPE_TRIAL + "\r\n";
				}
				else if (License["T"] == "U")
				{
					start = string.Format(CryptoLicenseCsGui.IDS_LICENSE_TYPE_USER, nb);
					license += CryptoLicenseCsGui.IDS_LICENSE_TYPE + start + "\r\n";
				}
				else if (License["T"] == "C")
				{
					start = string.Format(CryptoLicenseCsGui.IDS_LICENSE_TYPE_COMPUTER, nb);
					license += CryptoLicenseCsGui.IDS_LICENSE_TYPE + start + "\r\n";
				}
				else if (License["T"] == "S")
				{
					license += CryptoLicenseCsGui.IDS_LICENSE_TYPE + CryptoLicenseCsGui.IDS_LICENSE_TYPE_SITE + "\r\n";
				}
				else if (License["T"] == "F")
				{
					start = string.Format(CryptoLicenseCsGui.IDS_LICENSE_TYPE_FLOATING, nb);
					license += CryptoLicenseCsGui.IDS_LICENSE_TYPE + start + "\r\n";
				}
				else if (License["T"] == "EN")
				{
					license += CryptoLicenseCsGui.IDS_LICENSE_TYPE + CryptoLicenseCsGui.IDS_LICENSE_TYPE_ENTERPRISE + "\r\n";
				}
			}

			// The dates are read through typed properties, but the presence of each is tested on
			// its key, and they are shown in local time.
			if (License.ContainsKey("C"))
				license += CryptoLicenseCsGui.IDS_CREATION_DATE + License.Creation.ToLocalTime().ToLongDateString() + "\r\n";

			if (License.ContainsKey("S"))
				license += CryptoLicenseCsGui.IDS_VALIDITY_START + License.ValidityStart.ToLocalTime().ToLongDateString() + "\r\n";

			if (License.ContainsKey("E"))
				license += CryptoLicenseCsGui.IDS_VALIDITY_END + License.ValidityEnd.ToLocalTime().ToLongDateString() + "\r\n";

			if (License.ContainsKey("VS") || License.ContainsKey("VE"))
			{
				string vs = "0";
				string ve = "+∞";
				if (License.ContainsKey("VS"))
					vs = License["VS"];
				if (License.ContainsKey("VE"))
					ve = License["VE"];

				// The version range is half-open: the lower bound is included and the upper
				// excluded. A missing bound shows as "0" or "+∞", so only "VS" = "2" gives "[2,
				// +∞[".
				license += CryptoLicenseCsGui.IDS_VERSION_RANGE + "[" + vs + ", " + ve + "[\r\n";
			}

			if (license != "")
				license = CryptoLicenseCsGui.IDS_LICENSE_INFO + "\r\n" + license;

			// Trim removes the trailing blank line that ends the owner block when there are no
			// licence lines, and the final "\r\n" of the last licence line.
			return (owner + license).Trim();
		}
	}
}
