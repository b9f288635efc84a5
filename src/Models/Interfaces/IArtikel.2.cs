using Sagede.OfficeLine.Wawi.LagerEngine;

namespace zenlera.Etikettierung.Models.Interfaces
{
    /// <summary>
    /// Read-only article data used to fill labels; the Dezimalstellen, Mengeneinheit and
    /// Umrechnungsfaktor members come in matching sets for the base, UVP, VK and VP units.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public interface IArtikel
    {
        string Artikelnummer { get; }
        int AuspraegungID { get; }
        string Bezeichnung1 { get; }
        string Bezeichnung2 { get; }
        ChargenEintragCollection Chargen { get; }
        int ChargenPflicht { get; }

        short DezimalstellenBasis { get; }
        short DezimalstellenUVP { get; }
        short DezimalstellenVK { get; }
        short DezimalstellenVP { get; }
        string Matchcode { get; }
        string MengeneinheitBasis { get; }
        string MengeneinheitUVP { get; }
        string MengeneinheitVK { get; }
        string MengeneinheitVP { get; }
        SeriennummernEintragCollection Seriennummern { get; }

        int SeriennummerPflicht { get; }

        /// <summary>
        /// Factors for converting a quantity from the base unit to the given unit.
        /// </summary>
        decimal UmrechnungsfaktorUVP { get; }
        decimal UmrechnungsfaktorVK { get; }
        decimal UmrechnungsfaktorVP { get; }
    }
}
