/*
 * Holds one label position: an article line with its basis, sales-unit and packaging-unit label
 * settings, filled from one row of a database reader. The constructor reads the required columns
 * directly and reads optional ones only when the reader contains them. It then builds up to three
 * ArtikelProfilKategorie sub-labels. Whether sales and packaging labels apply is derived from the
 * unit and conversion data, and the same check hides unit names that add nothing. Setting Anzahl,
 * or calling RecalcMengeKategorie, hands the position to AppCore.DBLayer.SetMengenberechnung to
 * recalculate quantities.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

using zenlera.Etikettierung.Core;
using zenlera.Etikettierung.ViewModels.Interfaces;
using Sagede.OfficeLine.Data;
using zenlera.Etikettierung.Models;
using System.Windows;

namespace zenlera.Etikettierung.ViewModels
{
    /// <summary>
    /// With ClassInterfaceType.None no class interface is generated, so COM clients reach the class
    /// through IvmPosition. COM activation uses the public parameterless constructor, which leaves
    /// every value at its default.
    /// </summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.None)]
    public class vmPosition : vmBase, IvmPosition
    {
        #region Constructors

        public vmPosition() { }

        public vmPosition(IGenericReader _Reader, LabelType _Kategorie, string _Position = null, bool _MitVerkauf = true, bool _MitVerpackung = true)
        {
            Aktiv = true;
            Position = _Position;
            Kategorie = _Kategorie;
            // The sales and packaging categories are looked up by name, using the category string
            // with "Verkauf" or "Verpackung" appended. They are compared with UNKNOWN below to
            // decide whether those sub-labels are built.
            KategorieVerkauf = ExtensionMethods.GetLabelTypeEnum(_Kategorie.GetString() + "Verkauf");
            KategorieVerpackung = ExtensionMethods.GetLabelTypeEnum(_Kategorie.GetString() + "Verpackung");
            ProfilID = _Reader.GetInt32("ProfilID");

            // Without this column a position stays active. With it, a null or 0 value means
            // inactive.
            if (_Reader.Contains("USER_Etikettierung"))
                Aktiv = _Reader.GetNullableInt16("USER_Etikettierung").GetValueOrDefault(0) != 0;
            if (_Reader.Contains("BelID"))
                BelID = _Reader.GetInt32("BelID");
            if (_Reader.Contains("BelPosID"))
                BelPosID = _Reader.GetInt32("BelPosID");
            if (_Reader.Contains("BelPosStID"))
                BelPosStID = _Reader.GetInt32("BelPosStID");
            if (_Reader.Contains("VKPosEtikettKundenspezifisch"))
                VKPosEtikettKundenspezifisch = _Reader.GetString("VKPosEtikettKundenspezifisch");

            // Artikelbasisdaten
            Artikelnummer = _Reader.GetString("Artikelnummer");
            AuspraegungID = _Reader.GetInt32("AuspraegungID");
            Bezeichnung1 = _Reader.GetString("Bezeichnung1");
            Bezeichnung2 = _Reader.GetString("Bezeichnung2");
            // Builds a short note such as "3 Seriennummern/Eine Charge" for 3 serial numbers and 1
            // batch. With no serial numbers and 1 batch, the note is just "Eine Charge".
            if (_Reader.Contains("AnzahlSerienNr") && _Reader.GetInt32("AnzahlSerienNr") > 0)
            {
                if (_Reader.GetInt32("AnzahlSerienNr") == 1)
                    HatSNChargen = "Eine Seriennummer";
                else
                    HatSNChargen = string.Format("{0} Seriennummern", _Reader.GetInt32("AnzahlSerienNr"));
            }
            if (_Reader.Contains("AnzahlChargen") && _Reader.GetInt32("AnzahlChargen") > 0)
            {
                if (!string.IsNullOrWhiteSpace(HatSNChargen))
                    HatSNChargen = HatSNChargen + "/";

                if (_Reader.GetInt32("AnzahlChargen") == 1)
                    HatSNChargen = HatSNChargen + "Eine Charge";
                else
                    HatSNChargen = HatSNChargen + string.Format("{0} Chargen", _Reader.GetInt32("AnzahlChargen"));
            }
            if (_Reader.Contains("MengeBasiseinheit"))
                MengeBasiseinheit = _Reader.GetString("MengeBasiseinheit");
            // The sales and packaging unit names go into private fields because the public
            // properties return them only when HatVerkauf or HatVerpackung holds.
            if (_Reader.Contains("MengeVKEinheit"))
                mengeVKEinheit = _Reader.GetString("MengeVKEinheit");
            if (_Reader.Contains("MengeVKUmrechnung"))
                MengeVKUmrechnung = _Reader.GetDecimal("MengeVKUmrechnung");
            if (_Reader.Contains("MengeVPEinheit"))
                mengeVPEinheit = _Reader.GetString("MengeVPEinheit");
            if (_Reader.Contains("MengeVPUmrechnung"))
                MengeVPUmrechnung = _Reader.GetDecimal("MengeVPUmrechnung");

            // Kategorien
            SubLabelBasis = new ArtikelProfilKategorie(Kategorie, _Reader.GetNullableString("EtikettBasis"), _Reader.GetNullableString("DruckerBasis"), _Reader.GetNullableString("MengenberechnungBasis"));
            if (KategorieVerkauf != LabelType.UNKNOWN && _MitVerkauf)
                SubLabelVerkauf = new ArtikelProfilKategorie(KategorieVerkauf, _Reader.GetNullableString("EtikettVerkauf"), _Reader.GetNullableString("DruckerVerkauf"), _Reader.GetNullableString("MengenberechnungVerkauf"));
            if (KategorieVerpackung != LabelType.UNKNOWN && _MitVerpackung)
                SubLabelVerpackung = new ArtikelProfilKategorie(KategorieVerpackung, _Reader.GetNullableString("EtikettVerpackung"), _Reader.GetNullableString("DruckerVerpackung"), _Reader.GetNullableString("MengenberechnungVerpackung"));
        }

        #endregion

        #region Properties

        public ObservableCollection<string> Etiketten
        {
            get => this.etiketten;
            set => this.SetProperty(ref this.etiketten, value);
        }

        public ObservableCollection<string> Drucker
        {
            get => this.drucker;
            set => this.SetProperty(ref this.drucker, value);
        }

        /// <summary>
        /// A sales unit counts when its name differs from the base unit or its factor is not 1; a
        /// missing factor counts as 1. For example, base "Stk" with sales "Stk" and factor null
        /// gives false, while factor 10 gives true. Packaging also needs a non-blank unit name.
        /// </summary>
        public bool HatVerkauf => this.mengeVKEinheit != this.MengeBasiseinheit || this.MengeVKUmrechnung.GetValueOrDefault(1) != 1;
        public bool HatVerpackung => !string.IsNullOrWhiteSpace(this.mengeVPEinheit) && (this.mengeVPEinheit != this.MengeBasiseinheit || this.MengeVPUmrechnung.GetValueOrDefault(1) != 1);

        public LabelType Kategorie { get; }
        public LabelType KategorieVerkauf { get; }
        public LabelType KategorieVerpackung { get; }
        public string KategorieString => this.Kategorie.GetString();

        public int BelID { get; protected set; }
        public int BelPosID { get; protected set; }
        public int BelPosStID { get; protected set; }

        public string HatSNChargen { get; }


        public bool Aktiv
        {
            get => this.aktiv;
            set => this.SetProperty(ref this.aktiv, value);
        }
        public int Index { get; }

        public string Position { get; }
        public string Artikelnummer { get; }
        public int AuspraegungID { get; }
        public string Matchcode { get; }
        public string Bezeichnung1 { get; }
        public string Bezeichnung2 { get; }

        private string mengeVKEinheit;
        public string MengeBasiseinheit { get; }
        public string MengeVKEinheit => this.HatVerkauf ? this.mengeVKEinheit : null;
        public decimal? MengeVKUmrechnung { get; }
        private string mengeVPEinheit;
        public string MengeVPEinheit => this.HatVerpackung ? this.mengeVPEinheit : null;
        public decimal? MengeVPUmrechnung { get; }

        private int anzahl;
        /// <summary>
        /// Zugewiesene Anzahl zu drucken der Etiketten.
        /// </summary>
        public int Anzahl
        {
            get => this.anzahl;
            // Every assignment, even of the same value, triggers a quantity recalculation through
            // the DB layer for this position.
            set
            {
                this.anzahl = value;
                AppCore.DBLayer.SetMengenberechnung(this);
            }
        }
        public int ProfilID { get; }

        public string VKPosEtikettKundenspezifisch { get; set; }

        public ArtikelProfilKategorie SubLabelBasis { get; set; }
        public ArtikelProfilKategorie SubLabelVerkauf { get; set; }
        public ArtikelProfilKategorie SubLabelVerpackung { get; set; }

        private ObservableCollection<string> etiketten = null;
        private ObservableCollection<string> drucker = null;
        private bool aktiv = true;

        public Visibility VerkaufVerpackungVisibility
        {
            get
            {
                // For VKPositionStueckliste positions the sales and packaging area is collapsed;
                // every other category shows it.
                if (this.Kategorie == LabelType.VKPositionStueckliste)
                    return Visibility.Collapsed;
                else
                    return Visibility.Visible;
            }
        }

        #endregion

        #region Methods

        public void SetStandardProfil(ArtikelProfil _Profil)
        {
            // Each matching category of the profile is taken as a Clone rather than shared, and
            // categories the profile lacks leave the current sub-label in place. Sales and
            // packaging settings are taken over only when the position has such a unit.
            if (_Profil.Kategorien.Contains(Kategorie))
                this.SubLabelBasis = _Profil.Kategorien[Kategorie].Clone();
            if (HatVerkauf && KategorieVerkauf != LabelType.UNKNOWN && _Profil.Kategorien.Contains(KategorieVerkauf))
                this.SubLabelVerkauf = _Profil.Kategorien[KategorieVerkauf].Clone();
            if (HatVerpackung && KategorieVerpackung != LabelType.UNKNOWN && _Profil.Kategorien.Contains(KategorieVerpackung))
                this.SubLabelVerpackung = _Profil.Kategorien[KategorieVerpackung].Clone();
        }

        /// <summary>
        /// Recalc von Werten einer Kategorie.
        /// Kann Nützlich sein, um die Mengenberechnung zu rechnen, während man beim Profil ist.
        /// </summary>
        /// <param name="_Kategorie"></param>
        public void RecalcMengeKategorie(ArtikelProfilKategorie _Kategorie)
        {
            // Passes the given category along with the position, whereas the Anzahl setter passes
            // the position alone.
            AppCore.DBLayer.SetMengenberechnung(this, _Kategorie);
        }

        #endregion
    }
}
