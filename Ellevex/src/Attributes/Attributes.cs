using System;

namespace Ellevex.Attributes
{
    /// <summary>
    /// The libraries that matchable values are picked from.
    /// </summary>
    public enum MatchableCategory
    {
        None,
        Member,
        BoltGrade
    }

    /// <summary>
    /// Shows the property on the UI under Text.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class DisplayOnUI : Attribute
    {
        public string Text { get; }
        public bool CanDisplay { get; }

        public DisplayOnUI(string text, bool canDisplay = true)
        {
            Text = text;
            CanDisplay = canDisplay;
        }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class IsReadOnly : Attribute
    {
        public bool Value { get; }

        public IsReadOnly(bool value = true)
        {
            Value = value;
        }
    }

    /// <summary>
    /// With false, a list property is shown as one column per beam.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class DoNotRepeatPerBeam : Attribute
    {
        public bool DoNotDuplicatePerBeam { get; }

        public DoNotRepeatPerBeam(bool doNotDuplicatePerBeam = true)
        {
            DoNotDuplicatePerBeam = doNotDuplicatePerBeam;
        }
    }

    /// <summary>
    /// The value names an item of the category's library and takes part in matching.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class Matchable : Attribute
    {
        public MatchableCategory Category { get; }

        public Matchable(MatchableCategory category)
        {
            Category = category;
        }
    }
}

/// <summary>
/// In the global namespace, as callers use ToStringValue without importing Ellevex.Attributes.
/// </summary>
public static class MatchableCategoryExtensions
{
    /// <summary>
    /// The text that the shapes library and the data storages group values by.
    /// </summary>
    public static string ToStringValue(this Ellevex.Attributes.MatchableCategory category) => category.ToString();
}
