/*
 * Holds the state of an article search: the filter kind and text, the NurAktiveArtikel and Max500
 * flags, the result list and the chosen article. The constructor turns both flags on, leaves the
 * text null, picks the Alles filter and starts with an empty list.
 */
using zenlera.Etikettierung.Models;
using zenlera.Etikettierung.Properties;
using zenlera.Etikettierung.Views;
using System.Collections.ObjectModel;

namespace zenlera.Etikettierung.ViewModels
{
    public class vmArtikelSuche
    {
        public enum FilterArten
        {
            Alles,
            Artikelnummer,
            Matchcode,
            Bezeichnung,
            Artikelgruppe
        }

        public bool NurAktiveArtikel { get; set; }
        public bool Max500 { get; set; }
        public string FilterText { get; set; }
        public FilterArten FilterArt { get; set; }
        public ObservableCollection<Artikel> Artikel { get; set; }
        public Artikel SelectedArtikel { get; set; }

        public vmArtikelSuche()
        {
            NurAktiveArtikel = true;
            Max500 = true;
            FilterText = null;
            FilterArt = FilterArten.Alles;
            Artikel = new ObservableCollection<Artikel>();
        }
    }
}
