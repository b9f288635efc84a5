using Sagede.OfficeLine.Wawi.LagerEngine;

namespace zenlera.Etikettierung.Models.Interfaces
{
	/// <summary>
	/// Article data used for label printing, with units, decimal places and conversion factors for
	/// base, sales, packaging and outer packaging. Read-only; the Dezimalstellen, Mengeneinheit and
	/// Umrechnungsfaktor members come in matching sets for the base, UVP, VK and VP units.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public interface IArtikel
	{
		string Artikelnummer { get; }
		int AuspraegungID { get; }

		string Bezeichnung1 { get; }
		string Bezeichnung2 { get; }

		string Matchcode { get; }


		string MengeneinheitBasis { get; }
		short DezimalstellenBasis { get; }

		string MengeneinheitVK { get; }
		short DezimalstellenVK { get; }
		/// <summary>
		/// Factors for converting a quantity from the base unit to the given unit.
		/// </summary>
		decimal UmrechnungsfaktorVK { get; }

		string MengeneinheitVP { get; }
		short DezimalstellenVP { get; }
		decimal UmrechnungsfaktorVP { get; }

		string MengeneinheitUVP { get; }
		short DezimalstellenUVP { get; }
		decimal UmrechnungsfaktorUVP { get; }

		/// <summary>
		/// Each value is read from a 16-bit column and widened to int.
		/// </summary>
		int SeriennummerPflicht { get; }
		int ChargenPflicht { get; }

		SeriennummernEintragCollection Seriennummern { get; }
		ChargenEintragCollection Chargen { get; }
	}
}
