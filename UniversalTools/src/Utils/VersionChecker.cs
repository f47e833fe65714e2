/*
 * Reads a file as plain text, finds the first version tag holding digits and dots, and reports
 * whether that number equals the requested one, or an error when no tag matches.
 */
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using UniversalTools.Models;

namespace UniversalTools.Utils {
    public static class VersionChecker {
        public static VersionCheckResult CheckVersion(string xmlFilePath, double versionNumberToCheckFor) {
            Regex regPat = new Regex(@"<version>([0-9\.]+)<\/version>", RegexOptions.IgnoreCase);
            Match match = regPat.Match(File.ReadAllText(xmlFilePath));
            if (match.Success) {
                // Invariant culture makes the dot the decimal separator, so "1.5" parses as 1.5
                // under any locale.
                double foundVersion = double.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
                if (versionNumberToCheckFor != foundVersion) {
                    return VersionCheckResult.DifferentVersion;
                } else {
                    return VersionCheckResult.SameVersion;
                }
            } else {
                return VersionCheckResult.Error;
            }

        }
    }
}
