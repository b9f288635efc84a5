namespace zenlera.Etikettierung.Properties
{
    /// <summary>
    /// Strongly typed access to Resources.resx.
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("zenlera.Etikettierung.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        /// <summary>
        /// The add-in's key in netEtikett.AddIn: zenlera.Etikettierung.
        /// </summary>
        internal static string AddIn => ResourceManager.GetString("AddIn");

        /// <summary>
        /// Licence text handed to the reporting engine; empty.
        /// </summary>
        internal static string LL26_LicensingInfo => ResourceManager.GetString("LL26_LicensingInfo");
    }
}
