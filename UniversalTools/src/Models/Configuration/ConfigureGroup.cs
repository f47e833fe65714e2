/*
 * A named group that holds a list of ConfigItem entries.
 */
using System.Collections.Generic;

namespace UniversalTools.Models.Configuration
{
    public class ConfigureGroup
    {
        public string GroupName { get; set; }
        public List<ConfigItem> Items { get; set; }
    }
}
