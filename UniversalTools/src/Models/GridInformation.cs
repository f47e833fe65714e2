/*
 * GridInformation pairs two grid line labels and an elevation label with a 3D point. DataStorage
 * is an abstract base that stores string-keyed lists of (category, string) pairs, rebuilt and
 * sorted by the string whenever assigned, and a ready flag that only subclasses set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ellevex.Attributes;
using Ellevex.Common.Models;
using Ellevex.SPMath;

namespace UniversalTools.Models 
{
    public class GridInformation
    {
        public string GridLine1   { get; set; }
        public string GridLine2   { get; set; }
        public string Elevation   { get; set; }
        public Vector3D Location { get; set; }
    }

    public abstract class DataStorage
    {
        private bool _isReady;
        public event Action Reday;

        public bool IsReady
        {
            get => _isReady;
            // Every assignment raises Reday, even when the value is unchanged.
            protected set
            {
                _isReady = value;
                Reday?.Invoke();
            }
        }

        private Dictionary<string, List<(MatchableCategory, string)>> _data;

        public Dictionary<string, List<(MatchableCategory, string)>> Data
        {
            get => _data;
            set
            {
                // A dictionary with the same reference is not rebuilt; the value must not be null.
                if (_data == value) return;

                var data = new Dictionary<string, List<(MatchableCategory, string)>>();
                foreach (var item in value)
                {
                    // Entries "B", "A" are stored as "A", "B" in a new list, so the caller's lists
                    // keep their order.
                    data.Add(item.Key, item.Value.OrderBy(x => x.Item2).ToList());
                }
                _data = data;
            }
        }

        public DataStorage()
        {
            Data = new Dictionary<string, List<(MatchableCategory, string)>>();
        }
    }
}
