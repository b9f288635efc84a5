/*
 * COM-visible contract for one category of a profile, linking a label type to a quantity, printer,
 * label name, quantity rule and extra command parameters.
 */
using zenlera.Etikettierung.Core;
using System.Runtime.InteropServices;

namespace zenlera.Etikettierung.Models.Interfaces
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public interface IArtikelProfilKategorie
    {
        int Anzahl { get; set; }
        int AnzahlBerechnet { get; }
        CommandParameterList CommandParameters { get; set; }
        string Drucker { get; set; }
        string Etikett { get; set; }
        string Mengenberechnung { get; set; }
        /// <summary>
        /// Typ has no setter, so the label type is fixed through this interface; TypBezeichnung and
        /// TypString give it as text.
        /// </summary>
        LabelType Typ { get; }
        string TypBezeichnung { get; }
        string TypString { get; }
    }
}
