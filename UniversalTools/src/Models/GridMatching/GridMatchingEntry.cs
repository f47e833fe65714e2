
/*
 * Enums for up axis, length unit and disk orientation, plus a contract that applies connections to
 * one building by index.
 */
namespace UniversalTools.Models.GridMatching
{
    public enum UpDirection
    {
        X = 1, Y = 2, Z = 3
    }

    public enum UnitType
    {
        Millimeters = 1, Meters = 2, Feet = 3, Inches = 4, Yards = 5
    }

    public enum DiskType
    {
        Horizontal, Verticle
    }

    public interface GridMatchingInteraction
    {
        void ApplyConnections(SolriVanProjectHandler projectHandler, int buildingIndex);
    }
}
