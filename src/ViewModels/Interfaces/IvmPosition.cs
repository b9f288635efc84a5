/*
 * COM-visible view model of one position: article data, variant ID and profile ID are read-only,
 * while the count and the three sub-label categories for Basis, Verkauf and Verpackung can be set.
 */
using System.Runtime.InteropServices;
using zenlera.Etikettierung.Models;

namespace zenlera.Etikettierung.ViewModels.Interfaces
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public interface IvmPosition
    {
        int Anzahl { get; set; }
        string Artikelnummer { get; }
        int AuspraegungID { get; }
        string Bezeichnung1 { get; }
        string Bezeichnung2 { get; }
        string Matchcode { get; }
        int ProfilID { get; }
        ArtikelProfilKategorie SubLabelBasis { get; set; }
        ArtikelProfilKategorie SubLabelVerkauf { get; set; }
        ArtikelProfilKategorie SubLabelVerpackung { get; set; }

        /// <summary>
        /// Takes a single category argument, such as one of the three sub-label properties above.
        /// </summary>
        void RecalcMengeKategorie(ArtikelProfilKategorie _Kategorie);
    }
}
