using System.Text;

using Sagede.OfficeLine.Wawi.LagerEngine;
using Sagede.OfficeLine.Data;

using zenlera.Etikettierung.Core;
using zenlera.Etikettierung.Models.Interfaces;

namespace zenlera.Etikettierung.Models
{
	/// <summary>
	/// Artikel wird fuer Inventurliste verwendet
	/// </summary>
	public class Artikel : IArtikel
	{
		/// <summary>
		/// Artikelnummer
		/// </summary>
		public string Artikelnummer { get; private set; }

		/// <summary>
		/// Auspraegung
		/// </summary>
		public int AuspraegungID { get; private set; }

		/// <summary>
		/// Bezeichnung1
		/// </summary>
		public string Bezeichnung1 { get; private set; }

		/// <summary>
		/// Bezeichnung2
		/// </summary>
		public string Bezeichnung2 { get; private set; }

		/// <summary>
		/// Matchcode
		/// </summary>
		public string Matchcode { get; private set; }

		/// <summary>
		/// Mengeneinheit Basis
		/// </summary>
		public string MengeneinheitBasis { get; private set; }
		/// <summary>
		/// Dezimalstellen Basis
		/// </summary>
		public short DezimalstellenBasis { get; private set; }

		/// <summary>
		/// Mengeneinheit Verkauf
		/// </summary>
		public string MengeneinheitVK { get; private set; }
		/// <summary>
		/// Dezimalstellen Verkauf
		/// </summary>
		public short DezimalstellenVK { get; private set; }
		/// <summary>
		/// Umrechnungsfaktor Verkauf
		/// </summary>
		public decimal UmrechnungsfaktorVK { get; private set; }

		/// <summary>
		/// Mengeneinheit Verpackung
		/// </summary>
		public string MengeneinheitVP { get; private set; }
		/// <summary>
		/// Dezimalstellen Verpackung
		/// </summary>
		public short DezimalstellenVP { get { return this.DezimalstellenVK; } }
		/// <summary>
		/// Umrechnungsfaktor Verpackung
		/// </summary>
		public decimal UmrechnungsfaktorVP { get; private set; }

		/// <summary>
		/// Mengeneinheit Umverpackung
		/// </summary>
		public string MengeneinheitUVP { get; private set; }
		/// <summary>
		/// Dezimalstellen Umverpackung
		/// </summary>
		public short DezimalstellenUVP { get { return this.DezimalstellenVP; } }
		/// <summary>
		/// Umrechnungsfaktor Umverpackung
		/// </summary>
		public decimal UmrechnungsfaktorUVP { get; private set; }

		/// <summary>
		/// Seriennummerpflicht
		/// </summary>
		public int SeriennummerPflicht { get; private set; }
		/// <summary>
		/// Chargenpflicht
		/// </summary>
		public int ChargenPflicht { get; private set; }

		/// <summary>
		/// Seriennummern
		/// </summary>
		public SeriennummernEintragCollection Seriennummern { get; private set; }
		/// <summary>
		/// Chargen
		/// </summary>
		public ChargenEintragCollection Chargen { get; private set; }

		/// <summary>
		/// Reads the current row of the reader. All listed columns have to be present.
		/// </summary>
		public Artikel(IGenericReader _Reader)
		{
			Artikelnummer = _Reader.GetString("Artikelnummer");
			AuspraegungID = _Reader.GetInt32("AuspraegungID");
			Matchcode = _Reader.GetString("Matchcode");
			Bezeichnung1 = _Reader.GetString("Bezeichnung1");
			Bezeichnung2 = _Reader.GetString("Bezeichnung2");

			MengeneinheitBasis = _Reader.GetString("Basismengeneinheit");
			DezimalstellenBasis = _Reader.GetInt16("DezimalstellenBasis");

			MengeneinheitVK = _Reader.GetString("Verkaufsmengeneinheit");
			DezimalstellenVK = _Reader.GetInt16("DezimalstellenVK");
			UmrechnungsfaktorVK = _Reader.GetDecimal("UmrechnungsfaktorVK");

			// The packaging unit takes the sales unit column, and DezimalstellenVP returns
			// DezimalstellenVK.
			MengeneinheitVP = _Reader.GetString("Verkaufsmengeneinheit");
			UmrechnungsfaktorVP = _Reader.GetDecimal("UmrechnungsfaktorVPVK");

			// Outer packaging comes from user-defined columns, so the query has to select them.
			MengeneinheitUVP = _Reader.GetString("USER_UmverpackungME");
			UmrechnungsfaktorUVP = _Reader.GetDecimal("USER_UmrechnungUVME");

			SeriennummerPflicht = _Reader.GetInt16("Nachweispflicht");
			ChargenPflicht = _Reader.GetInt16("Chargenpflicht");

			// The collections start empty and are not filled from the reader.
			Seriennummern = new SeriennummernEintragCollection();
			Chargen = new ChargenEintragCollection();
		}
	}
}
