/*
 * Holds a document and its positions for label printing and is exposed to COM through
 * IvmPositionen. Init stores the client in AppCore and sets the category and the standard profile.
 * LoadBeleg or the Belegnummer setter then reads the document, and each position passes through
 * PreparePosition, which fills in label names, printers and default printers from caches that
 * printing shares. PrintLabels builds query parameters for each sub label of each ticked position
 * through GetCommandParameters. It prints them with the LLLabel cached per category and label
 * name.
 */
using Sagede.OfficeLine.Engine;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using zenlera.Etikettierung.ViewModels.Interfaces;
using zenlera.Etikettierung.Models;
using System.Runtime.InteropServices;
using Sagede.OfficeLine.Wawi.Tools;
using zenlera.Etikettierung.Core;

namespace zenlera.Etikettierung.ViewModels
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]  // Es wird keine Auto Dispatch Schnittstelle erzeugt, da wir unsere eigene Schnittstelle verwenden.
    public class vmPositionen : vmBase, IvmPositionen
    {
        #region properties

        public string Belegnummer
        {
            get { return Beleg?.Belegnummer; }
            // A blank number resets Beleg to an empty document, but the lookup still runs. A load
            // happens only for an id above zero, so a number that is not blank and not found
            // leaves the current document in place.
            set 
            {
                if (string.IsNullOrWhiteSpace(value))
                    Beleg = new vmBeleg();

                var belid = AppCore.DBLayer.GetBelID(value, erfassungsart);
                if (belid.GetValueOrDefault() > 0)
                    LoadBeleg(belid.GetValueOrDefault());
            }
        }

        /// <summary>
        /// Label names per category, read once from the database and copied into each prepared
        /// position.
        /// </summary>
        protected Dictionary<LabelType, List<string>> Etiketten = null;
        /// <summary>
        /// Installed printers, filled once and shared by every position.
        /// </summary>
        protected ObservableCollection<string> Drucker = null;
        /// <summary>
        /// One LLLabel per category and label name, built while positions are prepared and reused
        /// when printing.
        /// </summary>
        protected Dictionary<LabelType, Dictionary<string, LLLabel>> EtikettBuffer = null;
        /// <summary>
        /// Profile given to positions that have none; null until an Init runs.
        /// </summary>
        protected ArtikelProfil Standardprofil = null;
        
        /// <summary>
        /// Only the three-argument Init sets this; otherwise it stays NONE. It is passed to the
        /// document lookup and to loading.
        /// </summary>
        private Erfassungsart erfassungsart = Erfassungsart.NONE;

        #region Kategorie

        private LabelType kategorie = LabelType.UNKNOWN;
        public LabelType Kategorie
        {
            get => kategorie;
            // Keeps KategorieString in step with the category for the label lookups.
            protected set
            {
                kategorie = value;
                KategorieString = ExtensionMethods.GetString(value);
            }
        }
        public string KategorieString { get; private set; }

        #endregion

        #region Beleg

        private vmBeleg beleg = new vmBeleg();
        /// <summary>
        /// Belegnummer is marked dependent because it reads through Beleg.
        /// </summary>
        [DependentProperties(nameof(Belegnummer))]
        public vmBeleg Beleg
        {
            get => beleg;
            set => this.SetCalcProperty(ref beleg, value);
        }

        #endregion

        #endregion properties


        /// <summary>
        /// Standardprofil and the category stay unset until an Init runs.
        /// </summary>
        public vmPositionen() : base() 
        {
            Drucker = new ObservableCollection<string>();
            foreach (string d in System.Drawing.Printing.PrinterSettings.InstalledPrinters)
                Drucker.Add(d);

            Etiketten = new Dictionary<LabelType, List<string>>();
            EtikettBuffer = new Dictionary<LabelType, Dictionary<string, LLLabel>>();
        }

        #region IvmBelegBase

        /// <summary>
        /// Zum Aufruf über Office Line
        /// </summary>
        /// <param name="_Mandant"></param>
        /// <param name="_Kategorie"></param>
        public void InitOL(Sagede.OfficeLine.Interop90.Mandant _Mandant, LabelType _Kategorie)
        {
            // Unwraps the interop client object and continues with the plain two-argument Init.
            Init(_Mandant.GetRealObject, _Kategorie);
        }

        /// <summary>
        /// Zum Aufruf über Office Line Band
        /// </summary>
        /// <param name="_Mandant"></param>
        /// <param name="_Kategorie"></param>
        public void Init(Mandant _Mandant, LabelType _Kategorie, Erfassungsart _Erfassungsart)
        {
            erfassungsart = _Erfassungsart;
            Init(_Mandant, _Kategorie);
        }

        /// <summary>
        /// Zum Aufruf über WPF Host
        /// </summary>
        /// <param name="_Mandant"></param>
        /// <param name="_Kategorie"></param>
        public void Init(Mandant _Mandant, LabelType _Kategorie)
        {
            // AppCore.Mandant is global, so the last Init decides the client for the database
            // calls made here.
            AppCore.Mandant = _Mandant;
            Kategorie = _Kategorie;
            Standardprofil = AppCore.DBLayer.GetStandardArtikelprofil();
        }

        /// <summary>
        /// Lädt einen Beleg
        /// </summary>
        public bool LoadBeleg(int _BelID)
        {
            // Positions are prepared only after a document has been found; a null result leaves
            // an empty document.
            Beleg = AppCore.DBLayer.GetBeleg(Kategorie, erfassungsart, _BelID) ?? new vmBeleg();

            // A document without a BelID counts as not found.
            if (Beleg.BelID == null)
                return false;

            foreach (vmPosition pos in Beleg.Positionen)
                PreparePosition(pos);

            return true;
        }

        /// <summary>
        /// Drückt die Etiketten der aktiven Positionen
        /// </summary>
        public void PrintLabels(bool _Preview)
        {
            if (Beleg.Positionen.Count == 0)
                return;

            Dictionary<string, LLLabel> printedLabels = null;

            foreach (vmPosition pos in Beleg.Positionen)
            {
                if (!pos.Aktiv)
                    continue;

                // Each sub label gets the parameters built for its own category.
                var paramBasis = GetCommandParameters(pos, pos.SubLabelBasis);
                var paramVerkauf = GetCommandParameters(pos, pos.SubLabelVerkauf);

                // Uses the same per-category cache as PreparePosition, so labels built there are
                // reused for printing.
                if (!EtikettBuffer.ContainsKey(pos.Kategorie))
                    EtikettBuffer.Add(pos.Kategorie, new Dictionary<string, LLLabel>());
                printedLabels = EtikettBuffer[pos.Kategorie];

                printLabel(printedLabels, pos.SubLabelBasis, paramBasis, _Preview);
                printLabel(printedLabels, pos.SubLabelVerkauf, paramVerkauf, _Preview);
                printLabel(printedLabels, pos.SubLabelVerpackung, GetCommandParameters(pos, pos.SubLabelVerpackung), _Preview);
            }
        }

        /// <summary>
        /// Returns the parameters kept on the category when there are any. Otherwise it builds a
        /// new list on each call, since the result is not stored back. Each built list holds
        /// Mandant, and types not handled in the switch get nothing more. A null category gives
        /// null.
        /// </summary>
        public CommandParameterList GetCommandParameters(vmPosition _Position, ArtikelProfilKategorie _Kategorie)
        {
            if (_Kategorie == null)
                return null;

            var clist = _Kategorie.CommandParameters;

            if (clist == null)
            {
                clist = new CommandParameterList();
                clist.Add("Mandant",typeof(Int16), AppCore.Mandant.Id);
                var filter = "";

                switch (_Kategorie.Typ)
                {
                    case LabelType.VKPositionStueckliste:
                        filter = "BelPosID=@BelPosID AND BelPosStID=@BelPosStID";
                        clist.Add("$WHERECLAUSE$", typeof(String), filter);
                        clist.Add("BelPosID", typeof(Int32), _Position.BelPosID);
                        clist.Add("BelPosStID", typeof(Int32), _Position.BelPosStID);
                        break;
                    case LabelType.Artikel:
                        filter = "KHKArtikel.Artikelnummer=@Artikelnummer AND KHKArtikelVarianten.AuspraegungID=@AuspraegungID";
                        clist.Add("$WHERECLAUSE$", typeof(String), filter);
                        // '1=2' is always false, so article labels leave out charge and serial
                        // rows.
                        clist.Add("$CLAUSE_CHARGE$", typeof(String), "1=2");
                        clist.Add("$CLAUSE_SERIENNUMMER$", typeof(String), "1=2");
                        clist.Add("Artikelnummer", typeof(String), _Position.Artikelnummer);
                        clist.Add("AuspraegungID", typeof(Int32), _Position.AuspraegungID);
                        break;
                    case LabelType.EKPosition:
                    case LabelType.EKPositionVerkauf:
                    case LabelType.EKPositionVerpackung:
                    case LabelType.VKPosition:
                    case LabelType.VKPositionVerkauf:
                    case LabelType.VKPositionVerpackung:
                        // With capture type NONE the filter '1=2' matches no position.
                        if (Beleg.Erfassungsart == Erfassungsart.EK) filter = "KHKEKBelegePositionen.BelPosID=@BelPosID";
                        else if (Beleg.Erfassungsart == Erfassungsart.VK) filter = "KHKVKBelegePositionen.BelPosID=@BelPosID";
                        else filter = "1=2";

                        // Plain EK and VK position labels include charge and serial rows ('1=1');
                        // their Verkauf and Verpackung variants leave them out ('1=2').
                        if (_Kategorie.Typ == LabelType.EKPosition || _Kategorie.Typ == LabelType.VKPosition)
                        {
                            clist.Add("BelID", typeof(Int32), Beleg.BelID);
                            clist.Add("BelPosID", typeof(Int32), _Position.BelPosID);
                            clist.Add("$WHERECLAUSE$", typeof(String), filter);
                            clist.Add("$CLAUSE_CHARGE$", typeof(String), "1=1");
                            clist.Add("$CLAUSE_SERIENNUMMER$", typeof(String), "1=1");
                        }
                        else
                        {
                            clist.Add("BelID", typeof(Int32), Beleg.BelID);
                            clist.Add("BelPosID", typeof(Int32), _Position.BelPosID);
                            clist.Add("$WHERECLAUSE$", typeof(String), filter);
                            clist.Add("$CLAUSE_CHARGE$", typeof(String), "1=2");
                            clist.Add("$CLAUSE_SERIENNUMMER$", typeof(String), "1=2");
                        }
                        break;
                }

            }
            return clist;
        }

        /// <summary>
        /// Skips a missing or incomplete sub label, one with a count of zero, or one of UNKNOWN
        /// type. The label is loaded under the sub label's own TypString and gets its count,
        /// printer and the preview flag on every call.
        /// </summary>
        private void printLabel(Dictionary<string, LLLabel> _Etiketten, ArtikelProfilKategorie _Kategorie, CommandParameterList _Params, bool _Preview)
        {
            if (_Kategorie == null 
                || string.IsNullOrWhiteSpace(_Kategorie.Etikett) 
                || string.IsNullOrWhiteSpace(_Kategorie.Drucker) 
                || _Kategorie.Anzahl == 0 
                || _Kategorie.Typ == LabelType.UNKNOWN) 
                return;

            if (!_Etiketten.ContainsKey(_Kategorie.Etikett))
                _Etiketten.Add(_Kategorie.Etikett, new LLLabel(Properties.Resources.AddIn, _Kategorie.TypString, _Kategorie.Etikett, 1));

            var label = _Etiketten[_Kategorie.Etikett];

            label.Quantity = _Kategorie.Anzahl;
            label.Printer = _Kategorie.Drucker;

            label.PrintLabel(_Params, _Preview);
        }

        #endregion IvmBelegBase

        #region Position

        /// <summary>
        /// Justiert eine Position (Bereitet sie zur Anzeige vor)
        /// </summary>
        /// <param name="_Position"></param>
        private void PreparePosition(vmPosition _Position)
        {
            // The standard profile is applied only when one exists and the position has none;
            // quantities are computed afterwards from the chosen profile.
            if (_Position.ProfilID == 0 && Standardprofil != null)
                _Position.SetStandardProfil(Standardprofil);
            AppCore.DBLayer.SetMengenberechnung(_Position);

            // Etiketten laden bzw. setzen
            if (!Etiketten.ContainsKey(_Position.Kategorie))
                Etiketten.Add(_Position.Kategorie, AppCore.DBLayer.GetEtiketten(Properties.Resources.AddIn, _Position.KategorieString, true));

            // On sales documents a customer-specific label replaces the Basis label before its
            // default printer is looked up below.
            if (erfassungsart == Erfassungsart.VK && !string.IsNullOrWhiteSpace(_Position.VKPosEtikettKundenspezifisch))
                _Position.SubLabelBasis.Etikett = _Position.VKPosEtikettKundenspezifisch;

            // Each position gets its own copy of the cached name list.
            _Position.Etiketten = new ObservableCollection<string>(Etiketten[_Position.Kategorie]);

            // Drucker liste setzen
            _Position.Drucker = Drucker;

            // Standard Drucker setzen
            if (!EtikettBuffer.ContainsKey(_Position.Kategorie))
                EtikettBuffer.Add(_Position.Kategorie, new Dictionary<string, LLLabel>());
            var etiketten = EtikettBuffer[_Position.Kategorie];

            // The Basis label is loaded under the position's category, Verkauf and Verpackung
            // under their own TypString. Each LLLabel is built once per label name, and its
            // DefaultPrinter fills only an empty printer.
            if (_Position.SubLabelBasis != null && !string.IsNullOrWhiteSpace(_Position.SubLabelBasis.Etikett))
            {
                if (!etiketten.ContainsKey(_Position.SubLabelBasis.Etikett))
                    etiketten.Add(_Position.SubLabelBasis.Etikett, new LLLabel(Properties.Resources.AddIn, _Position.KategorieString, _Position.SubLabelBasis.Etikett, 1));
                if (string.IsNullOrWhiteSpace(_Position.SubLabelBasis.Drucker))
                    _Position.SubLabelBasis.Drucker = etiketten[_Position.SubLabelBasis.Etikett].DefaultPrinter;

            }

            if (_Position.SubLabelVerkauf != null && !string.IsNullOrWhiteSpace(_Position.SubLabelVerkauf.Etikett))
            {
                if (!etiketten.ContainsKey(_Position.SubLabelVerkauf.Etikett))
                    etiketten.Add(_Position.SubLabelVerkauf.Etikett, new LLLabel(Properties.Resources.AddIn, _Position.SubLabelVerkauf.TypString, _Position.SubLabelVerkauf.Etikett, 1));
                if (string.IsNullOrWhiteSpace(_Position.SubLabelVerkauf.Drucker))
                    _Position.SubLabelVerkauf.Drucker = etiketten[_Position.SubLabelVerkauf.Etikett].DefaultPrinter;

            }

            if (_Position.SubLabelVerpackung != null && !string.IsNullOrWhiteSpace(_Position.SubLabelVerpackung.Etikett))
            {
                if (!etiketten.ContainsKey(_Position.SubLabelVerpackung.Etikett))
                    etiketten.Add(_Position.SubLabelVerpackung.Etikett, new LLLabel(Properties.Resources.AddIn, _Position.SubLabelVerpackung.TypString, _Position.SubLabelVerpackung.Etikett, 1));
                if (string.IsNullOrWhiteSpace(_Position.SubLabelVerpackung.Drucker))
                    _Position.SubLabelVerpackung.Drucker = etiketten[_Position.SubLabelVerpackung.Etikett].DefaultPrinter;

            }
        }

        /// <summary>
        /// Gibt die Anzahl aller vorhandenen Positionen wieder
        /// </summary>
        /// <returns></returns>
        public int PositionenCount()
        {
            return Beleg.Positionen.Count;
        }

        /// <summary>
        /// Gibt eine Bestimmte Position zurück
        /// </summary>
        /// <param name="i">Index der Position</param>
        public vmPosition GetPosition(int i)
        {
            // An index outside the list throws ArgumentOutOfRangeException.
            return Beleg.Positionen[i];
        }

        /// <summary>
        /// Fügt einen neue Artikel als Beleg-Position hinzu
        /// </summary>
        /// <param name="_Artikelnummer"></param>
        /// <param name="_AuspraegungID"></param>
        /// <param name="_MitVerkauf"></param>
        /// <param name="_MitVerpackung"></param>
        public vmPosition AddPosition(string _Artikelnummer, int _AuspraegungID, bool _MitVerkauf = true, bool _MitVerpackung = true)
        {
            // The position is ticked and added before it is prepared, so it stays in the list even
            // if preparation throws.
            var pos = AppCore.DBLayer.GetPositionArtikel(Kategorie, _Artikelnummer, _AuspraegungID, _MitVerkauf, _MitVerpackung);
            pos.Aktiv = true; // Position gleich anhaken.
            Beleg.Positionen.Add(pos);

            PreparePosition(pos);

            return pos;
        }

        /// <summary>
        /// Entfernt eine Position aus der Liste
        /// </summary>
        /// <param name="i">Index der Position</param>
        public void RemovePosition(int i)
        {
            Beleg.Positionen.RemoveAt(i);
        }

        #endregion Position
    }
}
