/*
 * Loads the bill-of-material lines of a production order into a flat list of label positions and
 * prints their labels. Load resets the label-name cache, the printer list and the standard
 * profile, and reads the order header. It then calls AddFA, which reads each line and nests
 * sub-orders found through Referenz up to a given depth. AddFA passes each line through
 * PreparePosition before adding it to Positionen. PreparePosition and the printing code share the
 * inherited caches keyed by Kategorie: label names in Etiketten and one LLLabel per label name in
 * EtikettBuffer. PrintLabel then prints up to three sub labels for each ticked position.
 */
using System;
using System.Collections.ObjectModel;
using Sagede.OfficeLine.Engine;
using System.Collections.Generic;
using zenlera.Etikettierung.Models;
using zenlera.Etikettierung.Core;

namespace zenlera.Etikettierung.ViewModels
{
    public class vmNetFAPositionen : vmPositionen
    {
        #region properties

        /// <summary>
        /// Flat list in read order; the lines of a sub-order follow directly after the line that
        /// references them, with Ebene one higher.
        /// </summary>
        public ObservableCollection<vmNetFAPosition> Positionen { get; private set; } = new ObservableCollection<vmNetFAPosition>();
        /// <summary>
        /// Header values of the order, set by Load only when its header row is found; otherwise
        /// they keep their earlier values.
        /// </summary>
        public string Artikelnummer { get; private set; }
        public int BelID { get; private set; }
        public decimal Menge { get; private set; }
        public string MengeneinheitBasis { get; private set; }
        public string Bezeichnung1 { get; private set; }
        public string Bezeichnung2 { get; private set; }

        #endregion properties

        /// <summary>
        /// The base constructor fills the printer list and creates empty label caches; Kategorie
        /// and Standardprofil stay unset until Load or Init.
        /// </summary>
        public vmNetFAPositionen() : base() { }

        /// <summary>
        /// The parameterless base constructor runs first, then Init stores the client in AppCore,
        /// sets Kategorie to netFAPos and reads the standard profile.
        /// </summary>
        public vmNetFAPositionen(Mandant _Mandant) 
        {
            Init(_Mandant, LabelType.netFAPos);
        }

        #region methods

        /// <summary>
        /// Adds all lines of one order and, while _AufloesungsTiefe is above zero, the lines of
        /// each order named in Referenz, one level deeper each time. When anything throws it shows
        /// the error and returns false; lines added up to that point stay in Positionen. A nested
        /// call that fails shows its own message, and the outer loop keeps reading.
        /// </summary>
        public bool AddFA(int _BelID, ref int _Index, int _AufloesungsTiefe = 0, string _PrefixPosition = null, int _Ebene = 0)
        {
            try
            {
                var cmd = AppCore.Mandant.CreateCommand();

                // Inner joins drop lines whose article, variant or order header row is missing.
                // The three left joins on profile categories supply the Basis, Verkauf and
                // Verpackung label, printer and quantity settings, which are null when the article
                // has no profile.
                cmd.CommandText = @"SELECT stk.BelPosStID, stk.BelID, stk.Bezugsmenge, stk.Einzelpreis, stk.MengeFaktor AS Menge, stk.Herkunftslager AS Fertigungslager,
										a.PlatzID AS Hauptlager, a.UmrechnungsFaktorLME, stk.Kalkulationsgruppe, stk.AuspraegungID, stk.MengeBezug,
										a.Chargenpflicht, a.Nachweispflicht, stk.MengeBasisNKS, stk.MengeBasiseinheit AS Basismengeneinheit, stk.Bezeichnung1, stk.Bezeichnung2,
										stk.Artikelnummer, stk.Position, a.DezimalstellenLager, av.Wiederbeschaffungszeit, a.Lagerfuehrung, fa.MengeBasis AS MengeFA,
										stk.Referenz, stk.MengeBasis, pa.ProfilID, a.USER_Etikettierung,
										a.Basismengeneinheit AS MengeBasiseinheit, 
										a.Verkaufsmengeneinheit AS MengeVKEinheit, a.UmrechnungsfaktorVK AS MengeVKUmrechnung, 
										a.VerpackungseinheitVK AS MengeVPEinheit, a.UmrechnungsfaktorVPVK AS MengeVPUmrechnung,
										pak.Mengenberechnung AS MengenberechnungBasis, pak.Etikett AS EtikettBasis, pak.Drucker AS DruckerBasis,
										pak2.Mengenberechnung AS MengenberechnungVerkauf, pak2.Etikett AS EtikettVerkauf, pak2.Drucker AS DruckerVerkauf,
										pak3.Mengenberechnung AS MengenberechnungVerpackung, pak3.Etikett AS EtikettVerpackung, pak3.Drucker AS DruckerVerpackung
									FROM netFertigungIFAuftraegeStuecklisten stk
										JOIN KHKArtikel a ON a.Artikelnummer=stk.Artikelnummer AND a.Mandant=stk.Mandant
										JOIN KHKArtikelVarianten av ON av.Artikelnummer=stk.Artikelnummer AND av.AuspraegungID=stk.AuspraegungID AND av.Mandant=stk.Mandant
										JOIN netFertigungIFAuftraegeZusatz fa ON fa.BelID=stk.BelID AND fa.Mandant=stk.Mandant
										LEFT JOIN netEtikettenArtikelProfilArtikel pa ON pa.Artikelnummer=stk.Artikelnummer AND pa.Mandant=stk.Mandant
										LEFT JOIN netEtikettenArtikelProfilKategorie pak ON pak.ProfilID=pa.ProfilID AND pak.Kategorie='netFAPos'
										LEFT JOIN netEtikettenArtikelProfilKategorie pak2 ON pak2.ProfilID=pa.ProfilID AND pak2.Kategorie='netFAPosVerkauf'
										LEFT JOIN netEtikettenArtikelProfilKategorie pak3 ON pak3.ProfilID=pa.ProfilID AND pak3.Kategorie='netFAPosVerpackung'
									WHERE stk.BelID=@BelID AND stk.Mandant=@Mandant
									ORDER BY stk.Sortierung";
                cmd.AppendInParameter("BelID", typeof(Int32), _BelID);
                cmd.AppendInParameter("Mandant", typeof(Int16), AppCore.Mandant.Id);

                using (var reader = cmd.ExecuteReader())
                    while (reader.Read())
                    {
                        string position = null;
                        // Nested lines carry the parent path: prefix "3" and Position "2" give
                        // "3-2", and a child line "1" one level down gives "3-2-1".
                        if (_PrefixPosition != null)
                            position = string.Format("{0}-{1}", _PrefixPosition, reader.GetString("Position"));
                        else
                            position = reader.GetString("Position");

                        var newPos = new vmNetFAPosition(
                            reader, 
                            _Ebene, 
                            Kategorie, 
                            position);

                        // Prepared before it is added, so the position enters the list with its
                        // labels and printers already set.
                        PreparePosition(newPos);

                        Positionen.Add(newPos);

                        // Recursion runs while this reader is still open, right after the parent
                        // line is added. Depth 2 adds children and grandchildren, and depth 0 adds
                        // none.
                        var refID = reader.GetNullableInt32("Referenz");
                        if (_AufloesungsTiefe > 0 && refID.HasValue)
                            AddFA(refID.GetValueOrDefault(), ref _Index, _AufloesungsTiefe - 1, position, _Ebene + 1);
                    }
                return true;
            }
            catch (Exception _e)
            {
                ExMessageBox.Show(_e, null, null);
            }

            return false;
        }

        private void PreparePosition(vmNetFAPosition _Position)
        {
            // Lines without a profile take the standard profile before quantities are computed
            // from the profile.
            if (_Position.ProfilID == 0)
                _Position.SetStandardProfil(Standardprofil);
            AppCore.DBLayer.SetMengenberechnung(_Position);

            // The label-name list is read once per category; each position gets its own copy,
            // while all positions share the same printer list object.
            if (!Etiketten.ContainsKey(Kategorie))
                Etiketten.Add(Kategorie, AppCore.DBLayer.GetEtiketten(Properties.Resources.AddIn, KategorieString, true));
            _Position.Etiketten = new ObservableCollection<string>(Etiketten[Kategorie]);

            _Position.Drucker = Drucker;

            // One LLLabel per label name is built and kept in EtikettBuffer, so its DefaultPrinter
            // fills only an empty printer and a printer already set on the sub label is kept. All
            // three sub labels are loaded under this class's KategorieString.
            if (!EtikettBuffer.ContainsKey(Kategorie))
                EtikettBuffer.Add(Kategorie, new Dictionary<string, LLLabel>());
            var etiketten = EtikettBuffer[Kategorie];

            if (_Position.SubLabelBasis != null && !string.IsNullOrWhiteSpace(_Position.SubLabelBasis.Etikett))
            {
                if (!etiketten.ContainsKey(_Position.SubLabelBasis.Etikett))
                    etiketten.Add(_Position.SubLabelBasis.Etikett, new LLLabel(Properties.Resources.AddIn, KategorieString, _Position.SubLabelBasis.Etikett, 1));
                if (string.IsNullOrWhiteSpace(_Position.SubLabelBasis.Drucker))
                    _Position.SubLabelBasis.Drucker = etiketten[_Position.SubLabelBasis.Etikett].DefaultPrinter;

            }

            if (_Position.SubLabelVerkauf != null && !string.IsNullOrWhiteSpace(_Position.SubLabelVerkauf.Etikett))
            {
                if (!etiketten.ContainsKey(_Position.SubLabelVerkauf.Etikett))
                    etiketten.Add(_Position.SubLabelVerkauf.Etikett, new LLLabel(Properties.Resources.AddIn, KategorieString, _Position.SubLabelVerkauf.Etikett, 1));
                if (string.IsNullOrWhiteSpace(_Position.SubLabelVerkauf.Drucker))
                    _Position.SubLabelVerkauf.Drucker = etiketten[_Position.SubLabelVerkauf.Etikett].DefaultPrinter;

            }

            if (_Position.SubLabelVerpackung != null && !string.IsNullOrWhiteSpace(_Position.SubLabelVerpackung.Etikett))
            {
                if (!etiketten.ContainsKey(_Position.SubLabelVerpackung.Etikett))
                    etiketten.Add(_Position.SubLabelVerpackung.Etikett, new LLLabel(Properties.Resources.AddIn, KategorieString, _Position.SubLabelVerpackung.Etikett, 1));
                if (string.IsNullOrWhiteSpace(_Position.SubLabelVerpackung.Drucker))
                    _Position.SubLabelVerpackung.Drucker = etiketten[_Position.SubLabelVerpackung.Etikett].DefaultPrinter;

            }
        }

        /// <summary>
        /// Kategorie and the caches must be set before AddFA, since PreparePosition keys on them.
        /// Positionen is not cleared, so a second Load appends to the list.
        /// </summary>
        public void Load(int _BelID, int _AufloesungsTiefe = 0)
        {
            Kategorie = LabelType.netFAPos;
            Etiketten = new Dictionary<LabelType, List<string>>();
            Standardprofil = AppCore.DBLayer.GetStandardArtikelprofil();
            Drucker = new ObservableCollection<string>();

            // Rebuilds the printer list from the installed printers, replacing the list made by
            // the base constructor.
            foreach (string d in System.Drawing.Printing.PrinterSettings.InstalledPrinters)
                Drucker.Add(d);

            var cmd = AppCore.Mandant.CreateCommand();
            cmd.CommandText = "SELECT Artikelnummer, Bezeichnung1, Bezeichnung2, MengeBasisEinheit, Menge FROM netFertigungIFAuftraegeZusatz WHERE BelID=@BelID AND Mandant=@Mandant";
            cmd.AppendInParameter("BelID", typeof(Int32), _BelID);
            cmd.AppendInParameter("Mandant", typeof(Int16), AppCore.Mandant.Id);
            using (var reader = cmd.ExecuteReader())
                if (reader.Read())
                {
                    BelID = _BelID;
                    Artikelnummer = reader.GetString("Artikelnummer");
                    Bezeichnung1 = reader.GetString("Bezeichnung1");
                    Bezeichnung2 = reader.GetString("Bezeichnung2");
                    Menge = reader.GetDecimal("Menge");
                    MengeneinheitBasis = reader.GetString("MengeBasisEinheit");

                }
            int index = 0;
            AddFA(_BelID, ref index, _AufloesungsTiefe, null, 0);
        }

        /// <summary>
        /// Uses a fresh label cache for each call, so the LLLabel objects in EtikettBuffer are not
        /// reused here. Within one call, a label name shared by many positions loads once. Unticked
        /// positions are skipped, and printing never uses preview.
        /// </summary>
        public void PrintLabel()
        {
            var printedLabels = new Dictionary<string, LLLabel>();
            foreach (vmNetFAPosition pos in Positionen)
            {
                if (!pos.Aktiv)
                    continue;

                var paramFilter = new CommandParameterList();
                // BelPosStID is an int, so the where clause holds only a number. All three sub
                // labels of the line share this one parameter list.
                var filter = "netFertigungIFAuftraegeStuecklisten.BelPosStID = " + pos.BelPosStID.ToString();

                paramFilter.Add("BelID", typeof(Int32), pos.BelID);
                paramFilter.Add("Mandant", typeof(Int16), AppCore.Mandant.Id);
                paramFilter.Add("$WHERECLAUSE$", filter);

                printLabel(printedLabels, pos.SubLabelBasis, paramFilter);
                printLabel(printedLabels, pos.SubLabelVerkauf, paramFilter);
                printLabel(printedLabels, pos.SubLabelVerpackung, paramFilter);


            }
        }


        /// <summary>
        /// Skips a sub label that has no label name or no printer, or whose count is zero. The
        /// cached label gets this sub label's count and printer on every call, so the last values
        /// stay on it.
        /// </summary>
        private void printLabel(Dictionary<string, LLLabel> _Etiketten, ArtikelProfilKategorie _Kategorie, CommandParameterList _Params)
        {
            if (_Kategorie == null 
                || string.IsNullOrWhiteSpace(_Kategorie.Etikett) 
                || string.IsNullOrWhiteSpace(_Kategorie.Drucker) 
                || _Kategorie.Anzahl == 0) 
                return;

            if (!_Etiketten.ContainsKey(_Kategorie.Etikett))
                _Etiketten.Add(_Kategorie.Etikett, new LLLabel(Properties.Resources.AddIn, KategorieString, _Kategorie.Etikett, 1));

            var label = _Etiketten[_Kategorie.Etikett];

            label.Quantity = _Kategorie.Anzahl;
            label.Printer = _Kategorie.Drucker;

            label.PrintLabel(_Params, false);
        }
       
        #endregion methods 
    }
}
