using Ellevex.Common.Logging;
using Urho;
using Urho.Gui;
using Urho.Resources;

namespace UniversalTools.Models.GridMatching
{
    public partial class UniversalGridMatching : Application
    {
    }
}
