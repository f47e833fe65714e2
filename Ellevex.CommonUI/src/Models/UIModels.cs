using System.Reflection;

namespace Ellevex.CommonUI.Models
{
    /// <summary>
    /// One platform-specific setting that the host hands to UniversalUI.
    /// </summary>
    public class UIKeyValue<TKey, TValue>
    {
        public TKey Key { get; set; } = default!;
        public TValue Value { get; set; } = default!;
    }

    /// <summary>
    /// A nested schedule object waiting to become a tab or a group, with the binding path to it.
    /// </summary>
    public class GroupingDataItem
    {
        public object Obj { get; set; } = null!;
        public string BindingPath { get; set; } = "";
        public PropertyInfo PropertyInfo { get; set; } = null!;
    }
}
