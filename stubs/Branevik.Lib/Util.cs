// STAND-IN: small working replacements for the maker's utility classes that Service.Mapping.Branevik calls.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Branevik.Lib.Util.Base;

namespace Branevik.Lib.Util.Base
{
    public static class AddressUtility
    {
        private static readonly Dictionary<string, string> States = (
            "AL:Alabama,AK:Alaska,AZ:Arizona,AR:Arkansas,CA:California,CO:Colorado,CT:Connecticut,DE:Delaware,DC:District of Columbia,"
            + "FL:Florida,GA:Georgia,HI:Hawaii,ID:Idaho,IL:Illinois,IN:Indiana,IA:Iowa,KS:Kansas,KY:Kentucky,LA:Louisiana,ME:Maine,"
            + "MD:Maryland,MA:Massachusetts,MI:Michigan,MN:Minnesota,MS:Mississippi,MO:Missouri,MT:Montana,NE:Nebraska,NV:Nevada,"
            + "NH:New Hampshire,NJ:New Jersey,NM:New Mexico,NY:New York,NC:North Carolina,ND:North Dakota,OH:Ohio,OK:Oklahoma,"
            + "OR:Oregon,PA:Pennsylvania,RI:Rhode Island,SC:South Carolina,SD:South Dakota,TN:Tennessee,TX:Texas,UT:Utah,VT:Vermont,"
            + "VA:Virginia,WA:Washington,WV:West Virginia,WI:Wisconsin,WY:Wyoming").Split(',')
            .ToDictionary(pair => pair.Split(':')[1].ToUpperInvariant(), pair => pair.Split(':')[0]);

        /// <summary>
        /// The two-letter code of a state given by code or by name; other text is returned trimmed.
        /// </summary>
        public static string GetStateValue(string state)
        {
            string text = (state ?? "").Trim();
            string code;
            return States.TryGetValue(text.ToUpperInvariant(), out code) ? code : text.Length == 2 ? text.ToUpperInvariant() : text;
        }

        /// <summary>
        /// "62704-1234" gives "62704".
        /// </summary>
        public static string ParseZip(string zipDashPlus4)
        {
            return (zipDashPlus4 ?? "").Trim().Split('-')[0].Trim();
        }

        /// <summary>
        /// "62704-1234" gives "1234"; a zip without plus 4 gives an empty string.
        /// </summary>
        public static string ParsePlus4(string zipDashPlus4)
        {
            string[] parts = (zipDashPlus4 ?? "").Trim().Split('-');
            return parts.Length > 1 ? parts[1].Trim() : "";
        }
    }
}

namespace Branevik.Lib.Tra
{
    public static class TraUtility
    {
        private static readonly Regex SecondLine = new Regex(@"^\s*(?:(?<unit>(?:#|UNIT\b|APT\b)[^,]*),)?\s*(?<city>[^,]*?)\s*,\s*(?<state>[A-Za-z]{2})\s*(?<zip>\d{5}(?:-\d{4})?)?\s*$", RegexOptions.IgnoreCase);

        /// <summary>
        /// Reads a comp's second address line ("[#unit,] city, ST zip[-plus4]"); what it lacks is
        /// taken from the comp's city and zip cells, and then from the subject's city, state, zip
        /// and plus 4. The unit number is an empty string when there is none.
        /// </summary>
        public static void ParseSecondLineOfCompAddress(string street2, string compCity, string compZipDashPlus4,
            string subjectCity, string subjectState, string subjectZip, string subjectPlus4,
            out string city, out string state, out string zip, out string plus4, out string unitNumber)
        {
            Match match = SecondLine.Match(street2 ?? "");
            string lineZip = match.Success ? match.Groups["zip"].Value : "";
            city = match.Success && match.Groups["city"].Value.Length > 0 ? match.Groups["city"].Value
                : !string.IsNullOrEmpty(compCity) ? compCity.Trim() : subjectCity;
            state = match.Success ? AddressUtility.GetStateValue(match.Groups["state"].Value) : subjectState;
            string zipDashPlus4 = lineZip.Length > 0 ? lineZip : (compZipDashPlus4 ?? "").Trim();
            zip = zipDashPlus4.Length > 0 ? AddressUtility.ParseZip(zipDashPlus4) : subjectZip;
            plus4 = zipDashPlus4.Length > 0 ? AddressUtility.ParsePlus4(zipDashPlus4) : subjectPlus4;
            unitNumber = match.Success ? Regex.Replace(match.Groups["unit"].Value, @"^(UNIT|APT)\s*", "", RegexOptions.IgnoreCase).Trim() : "";
        }
    }
}

namespace Branevik.Lib.Util
{
    public static class IOUtility
    {
        /// <summary>
        /// A path in the folder that no file has yet, with the given extension.
        /// </summary>
        public static string CreateUniqueFilePath(string folder, string extension)
        {
            string path;
            do
            {
                path = Path.Combine(folder, Guid.NewGuid().ToString("N") + "." + extension);
            }
            while (File.Exists(path));
            return path;
        }

        public static void SaveJpeg(string path, Image image, long quality)
        {
            ImageCodecInfo codec = ImageCodecInfo.GetImageEncoders().First(c => c.FormatID == ImageFormat.Jpeg.Guid);
            using (EncoderParameters parameters = new EncoderParameters(1))
            {
                parameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, quality);
                image.Save(path, codec, parameters);
            }
        }
    }

    public static class StringUtility
    {
        public static byte[] UnicodeStringToByteArray(string text)
        {
            return Encoding.Unicode.GetBytes(text);
        }

        public static string ByteArrayToUnicodeString(byte[] bytes)
        {
            return Encoding.Unicode.GetString(bytes);
        }
    }

    public static class GuiUtility
    {
        public static void ShowErrorDialog(IWin32Window owner, string message)
        {
            MessageBox.Show(owner, message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public static void ShowInfoDialog(IWin32Window owner, string message)
        {
            MessageBox.Show(owner, message, "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }
}
