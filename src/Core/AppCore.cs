using Sagede.OfficeLine.Engine;

namespace zenlera.Etikettierung.Core
{
    /// <summary>
    /// The Mandant that the host handed in last, and the data layer that works on it.
    /// </summary>
    public static class AppCore
    {
        public static Mandant Mandant { get; set; }
        public static DBLayer DBLayer { get; } = new DBLayer();
    }
}
