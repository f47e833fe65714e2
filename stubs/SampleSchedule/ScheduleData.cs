// Sample schedule assembly: a stand-in for the schedule sets that the Ellevex API serves, just
// enough to reach every branch of UniversalUI, matching and configuration. Served by
// stubs/ApiServer as schedule 1001.
using System.Collections.Generic;
using Ellevex.Attributes;
using Ellevex.Common.Models;

namespace Ellevex.Schedules.Sample
{
    public class ScheduleData
    {
        [DisplayOnUI("Bolt Diameter")]
        public double BoltDiameter { get; set; }

        [DisplayOnUI("Bolt Grade"), Matchable(MatchableCategory.BoltGrade)]
        public string BoltGrade { get; set; }

        [DisplayOnUI("Schedule Number"), IsReadOnly]
        public string ScheduleNumber { get; set; }

        [DisplayOnUI("Angles")]
        public AngleTab Angles { get; set; } = new AngleTab();
    }

    public class AngleTab
    {
        [DisplayOnUI("Angle Thickness")]
        public double AngleThickness { get; set; }

        [DisplayOnUI("Holes")]
        public HoleGroup Holes { get; set; } = new HoleGroup();
    }

    public class HoleGroup
    {
        [DisplayOnUI("Hole Spacing")]
        public double HoleSpacing { get; set; }

        [DisplayOnUI("Bolt Rows"), DoNotRepeatPerBeam(false)]
        public List<RepeatableItem> BoltRows { get; set; } = new List<RepeatableItem>();
    }

    public class RepeatableItem
    {
        public Order Order { get; set; }
        public double Data { get; set; }
    }
}
