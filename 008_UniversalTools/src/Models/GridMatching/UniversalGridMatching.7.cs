using Urho;
using Urho.Gui;

namespace UniversalTools.Models.GridMatching
{
    public partial class UniversalGridMatching : Application
    {
    }
}
