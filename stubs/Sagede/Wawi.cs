// Stand-in for parts of the host ERP SDK (Sagede.OfficeLine.Wawi.*, Sagede.Core.Tools), written
// for this project: only the members that the add-in calls.
namespace Sagede.OfficeLine.Wawi.Tools
{
    /// <summary>How a document was entered; the long names are aliases of VK and EK.</summary>
    public enum Erfassungsart
    {
        NONE = 0,
        VK = 1,
        EK = 2,
        VerkaufsBeleg = VK,
        EinkaufsBeleg = EK,
        VKAuft = VK
    }
}

namespace Sagede.OfficeLine.Wawi.LagerEngine
{
    public class SeriennummernEintragCollection { }

    public class ChargenEintragCollection { }
}

namespace Sagede.Core.Tools
{
    public static class StringExtensions
    {
        /// <summary>The first _Length characters.</summary>
        public static string Left(this string _Value, int _Length) => _Value.Substring(0, _Length);
    }
}
