/*
 * Orders lists of structural shapes by numbers parsed from their profile strings. Both sorting
 * methods compare the depths of the first two shapes. If those depths differ by less than 0.0625,
 * the whole list is ordered by a weight figure; otherwise it is ordered by depth. Every parse runs
 * one shared pattern, and a profile it cannot match yields 0, so such shapes sort ahead of matched
 * ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Ellevex.Common.Models;
using UniversalTools.Models.IndivdualConnection;
using Shape = UniversalTools.Models.IndivdualConnection.Shape;

namespace UniversalTools.Utils
{
    public static class UtilMethods
    {
        /// <summary>
        /// Example: "W12X26" gives type W, depth 12 and weight 26. "HSS8X8X1/2" also fills num 1
        /// and dom 2.
        /// </summary>
        private const string _profilePattern = @"(?<type>[A-Za-z]+)(?<depth>[0-9]+)[Xx](?<weight>[0-9]+)([Xx](?<num>[0-9]+)/(?<dom>[0-9]+))?";

        #region Repair Support

        public static List<Shape> GetSortedSecondaries(List<Shape> secondaries)
        {
            // A list with fewer than two entries comes back as the same instance. Longer lists
            // come back as new sorted lists.
            if(secondaries.Count < 2)
                return secondaries;

            // Only the first two entries choose the sort key for the whole list.
            if (SecondariesAreSameHeight(GetDepthFromProfile(secondaries[0].Profile), GetDepthFromProfile(secondaries[1].Profile)))
                return secondaries.OrderBy(x => GetWeightFromProfile(x.Profile)).ToList();

            return secondaries.OrderBy(x => GetDepthFromProfile(x.Profile)).ToList();
        }

        public static List<Ellevex.Common.Models.Shape> GetSortedEllevexSecondaries(this List<Ellevex.Common.Models.Shape> secondaries)
        {
            if (secondaries.Count < 2)
                return secondaries;

            if (SecondariesAreSameHeight(GetDepthFromProfile(secondaries[0].Profile), GetDepthFromProfile(secondaries[1].Profile)))
                return secondaries.OrderBy(x => GetWeightFromProfile(x.Profile)).ToList();

            return secondaries.OrderBy(x => GetDepthFromProfile(x.Profile)).ToList();
        }

        #endregion

        #region Private Methods
        private static bool SecondariesAreSameHeight(double height1, double height2)
        {
            double dif = Math.Abs(height1 - height2);
            // Matched depths are whole numbers, so two differing depths are at least 1 apart and
            // only equal depths count as the same height.
            return dif < 0.0625;
        }

        public static double GetDepthFromProfile(String shape)
        {
            Regex regex = new Regex(_profilePattern, RegexOptions.IgnoreCase);
            Match match = regex.Match(shape);
            if (match.Success)
            {
                double depth = Convert.ToDouble(match.Groups["depth"].Value);
                return depth;
            }
            return 0;
        }

        public static double GetWeightFromProfile(String shape)
        {
            Regex regex = new Regex(_profilePattern, RegexOptions.IgnoreCase);
            Match match = regex.Match(shape);
            if (!match.Success)
                return 0;

            // Any prefix other than W or HSS gives weight 0.
            var profileType = match.Groups["type"].Value.ToUpper();
            switch (profileType)
            {
                case "W":
                {
                    double weight = Convert.ToDouble(match.Groups["weight"].Value);
                    return weight;
                }
                case "HSS":
                {
                    double depth = Convert.ToDouble(match.Groups["depth"].Value);
                    double pw_in = Convert.ToDouble(match.Groups["weight"].Value);
                    double num = Convert.ToDouble(match.Groups["num"].Value);
                    double dom = Convert.ToDouble(match.Groups["dom"].Value);
                    double thickness = (num / dom);
                    // For "HSS8X8X1/2", thickness is 0.5 and the result is 2 * (8 * 8) * 0.5 = 64.
                    return 2 * (depth * pw_in) * thickness;
                }
                default:
                    return 0;
            }
        }
        #endregion
    }
}
