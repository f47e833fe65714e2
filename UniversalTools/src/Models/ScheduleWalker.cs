using System;
using System.Collections;
using System.Reflection;
using Ellevex.Attributes;

namespace UniversalTools.Models
{
    /// <summary>
    /// Finds the [Matchable] values of a connection: in its MetaData shapes and its ScheduleData,
    /// per-beam lists included.
    /// </summary>
    public static class ScheduleWalker
    {
        /// <summary>
        /// Calls visit with the category, the object holding the value and its property.
        /// </summary>
        public static void VisitMatchables(object obj, Action<MatchableCategory, object, PropertyInfo> visit)
        {
            if (obj == null) return;
            foreach (var prop in obj.GetType().GetProperties())
            {
                if (prop.GetIndexParameters().Length != 0 || !prop.CanRead) continue;
                var value = prop.GetValue(obj);
                var matchable = prop.GetCustomAttribute<Matchable>();
                if (matchable != null && prop.PropertyType == typeof(string) && prop.CanWrite)
                    visit(matchable.Category, obj, prop);
                else if (matchable != null && value is IList perBeam)
                {
                    foreach (var item in perBeam)
                        visit(matchable.Category, item, item.GetType().GetProperty("Data"));
                }
                else if (value is IList list)
                {
                    foreach (var item in list)
                        VisitMatchables(item, visit);
                }
                else if (IsModel(value))
                    VisitMatchables(value, visit);
            }
        }

        /// <summary>
        /// Objects of the Ellevex models and schedules, which are walked into.
        /// </summary>
        public static bool IsModel(object value) => value != null && value.GetType().IsClass && value.GetType().FullName.StartsWith("Ellevex");
    }
}
