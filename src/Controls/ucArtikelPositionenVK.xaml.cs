namespace zenlera.Etikettierung.Controls
{
    /// <summary>
    /// The positions of vmPositionen.Beleg with the base sub-label's label, printer and quantity.
    /// </summary>
    public partial class ucArtikelPositionenVK
    {
        public ucArtikelPositionenVK()
        {
            InitializeComponent();
        }
    }
}
