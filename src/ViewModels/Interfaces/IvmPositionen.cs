/*
 * COM-visible view model for a list of positions under one label type: InitOL sets the Mandant and
 * Kategorie, LoadBeleg loads from a document ID and reports success, and PrintLabels takes a
 * preview flag.
 */
using System.Runtime.InteropServices;
using zenlera.Etikettierung.Core;

namespace zenlera.Etikettierung.ViewModels.Interfaces
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public interface IvmPositionen
    {
        LabelType Kategorie { get; }

        void InitOL(Sagede.OfficeLine.Interop90.Mandant _Mandant, LabelType _Kategorie);
        bool LoadBeleg(int _BelID);
        int PositionenCount();
        vmPosition GetPosition(int i);
        void RemovePosition(int i);
        /// <summary>
        /// Returns the added position; _MitVerkauf and _MitVerpackung default to true unless passed
        /// false.
        /// </summary>
        vmPosition AddPosition(string _Artikelnummer, int _AuspraegungID, bool _MitVerkauf = true, bool _MitVerpackung = true);
        void PrintLabels(bool _Preview);
    }
}
