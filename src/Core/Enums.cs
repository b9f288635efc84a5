namespace zenlera.Etikettierung.Core
{
    /// <summary>
    /// The enum is exposed to COM, so callers may hold its integer values; inserting or reordering
    /// members shifts every later value.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public enum LabelType
    {
        Adresse, 
        Artikel,            // Stammdatenprofil
        ArtikelVKPreis,     // Stammdatenprofil VK-Preis aktualisieren
        ArtikelKunde,       // Stammdatenprofil Kunde - einmalige Preise u.ä.
        ArtikelVerkauf,     // Stammdatenprofil Verkaufsdaten: EAN, UK, usw.
        ArtikelVerpackung,  // Stammdatenprofil Verpackungsdaten: EAN, UK, usw.
        EKBeleg,            // Einkaufsbeleg
        EKPosition,         // Einkaufsposition
        EKPositionVerkauf,  // Einkaufsposition (Verkauf) 
        EKPositionVerpackung, // Einkaufsposition (Verpackung) 
        Inventur,           // Inventur
        Kunde,              // Kunde
        Lager,              // Lager
        Lieferant,          // Lieferant
        netFA,              // zenleRa-Produktionsauftrag
        netFAVerkauf,       // ... verkaufsgierende Unterlabel
        netFAVerpackung,    // ... verpackungslabel
        netFAPos,           // --"--
        netFAPosVerkauf,    // ... verkaufsgierende Unterlabel
        netFAPosVerpackung, // verpackungslabel
        SageFA,             // OfficeLine-Produktionsauftrag
        SageFAVerkauf,      // ... verkaufsgierende Unterlabel
        SageFAVerpackung,   // ... verpackungslabel
        SageFAPos,          // --"--
        SageFARueckmeldung, // OfficeLine-Etikett durch Rückmeldung fertige Gleichteile
        VKBeleg,            // Verkaufsbeleg
        VKPackstueck,       // Packstück
        VKPosition,         // Verkaufsposition
        VKPositionVerkauf,  // Verkaufsposition (Verkauf)
        VKPositionVerpackung, // Verkaufsposition (Verpackung)
        VKPositionStueckliste, // Positionsetikett von Stuecklistenartikel nachtraeglich
        VKVorgang,          // Verkaufsvorgang
        /// <summary>
        /// Fallback member kept last so adding a real type before it leaves earlier values
        /// unchanged.
        /// </summary>
        UNKNOWN
    }
    /// <summary>
    /// Selects which of the base, sales or packaging sub-labels of a position is meant.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public enum SubLabelType
    {
        Basis,
        Verkauf,
        Verpackung
    }
}
