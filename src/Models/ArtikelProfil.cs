/*
 * An article label profile that a COM caller loads, edits and saves. InitOL stores the host's
 * Mandant in AppCore, next to the DBLayer that Load and Save use, so it is called first. Load and
 * the reader constructor fill the ID, the name and the categories from the database. Apart from
 * them, only SetNewProfilID changes the ID.
 */
using Sagede.OfficeLine.Data;
using Sagede.OfficeLine.Interop90;
using zenlera.Etikettierung.Core;
using zenlera.Etikettierung.Models.Interfaces;

namespace zenlera.Etikettierung.Models
{
	/// <summary>
	/// Article label profile with its categories
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	[System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
	public class ArtikelProfil : IArtikelProfil
	{
		public string Bezeichnung { get; set; }
		public int ProfilID { get; private set; }
		/// <summary>
		/// The standard profile is recognised only by this exact name; any other spelling or case
		/// gives false.
		/// </summary>
		public bool IstStandardprofil => this.Bezeichnung == "[Standardprofil]";
		public ArtikelProfilKategorieCollection Kategorien { get; private set; } = new ArtikelProfilKategorieCollection();

		public ArtikelProfil()
		{ }

		/// <summary>
		/// Reads ProfilID and Bezeichnung of the current row and loads the profile's categories.
		/// </summary>
		public ArtikelProfil(IGenericReader _Reader)
		{
			this.ProfilID = _Reader.GetInt32("ProfilID");
			this.Bezeichnung = _Reader.GetString("Bezeichnung");
			this.Kategorien = AppCore.DBLayer.GetArtikelProfilKategorien(this.ProfilID);
		}

		public void InitOL(Mandant _Mandant)
		{
			AppCore.Mandant = _Mandant.GetRealObject;
		}

		public void Load(int _ProfilID)
		{
			this.ProfilID = _ProfilID;
			this.Bezeichnung = AppCore.DBLayer.GetArtikelProfilBezeichnung(_ProfilID);
			this.Kategorien = AppCore.DBLayer.GetArtikelProfilKategorien(_ProfilID);
		}

		public void Save()
		{
			AppCore.DBLayer.SaveArtikelProfil(this);
		}

		public void SetNewProfilID(int _ProfilID)
		{
			this.ProfilID = _ProfilID;
		}
	}
}
