/*
 * Pairs a level name with its numeric height.
 */
namespace UniversalTools.Models.GridMatching
{
    public class Elevation
    {
        public string Name { get; set; }
        public double ElevationValue { get; set; }
    }
}
