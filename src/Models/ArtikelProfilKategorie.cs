using zenlera.Etikettierung.Core;
using zenlera.Etikettierung.Models.Interfaces;
using zenlera.Etikettierung.ViewModels;

namespace zenlera.Etikettierung.Models
{
	/// <summary>
	/// Label, printer and quantity rule of one label type in an article profile.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	[System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
	public class ArtikelProfilKategorie : vmBase, IArtikelProfilKategorie
	{
		private string etikett;
		private string drucker;
		private int anzahl;
		private int anzahlBerechnet;

		public ArtikelProfilKategorie(LabelType _Typ)
		{
			this.Typ = _Typ;
		}

		public ArtikelProfilKategorie(LabelType _Typ, string _Etikett, string _Drucker, string _Mengenberechnung) : this(_Typ)
		{
			this.etikett = _Etikett;
			this.drucker = _Drucker;
			this.Mengenberechnung = _Mengenberechnung;
		}

		public LabelType Typ { get; }
		public string TypString => this.Typ.GetString();
		public string TypBezeichnung => this.Typ.GetLabelTypeDescription();

		public string Etikett
		{
			get => this.etikett;
			set => this.SetProperty(ref this.etikett, value);
		}

		public string Drucker
		{
			get => this.drucker;
			set => this.SetProperty(ref this.drucker, value);
		}

		public string Mengenberechnung { get; set; }
		public CommandParameterList CommandParameters { get; set; }

		/// <summary>
		/// The number of labels that print; the user may change it.
		/// </summary>
		public int Anzahl
		{
			get => this.anzahl;
			set => this.SetProperty(ref this.anzahl, value);
		}

		/// <summary>
		/// Result of the quantity formula; setting it sets Anzahl as well.
		/// </summary>
		public int AnzahlBerechnet
		{
			get => this.anzahlBerechnet;
			internal set
			{
				this.SetProperty(ref this.anzahlBerechnet, value);
				this.Anzahl = value;
			}
		}

		public ArtikelProfilKategorie Clone()
		{
			return new ArtikelProfilKategorie(this.Typ, this.Etikett, this.Drucker, this.Mengenberechnung)
			{
				anzahlBerechnet = this.anzahlBerechnet,
				anzahl = this.anzahl,
				CommandParameters = this.CommandParameters
			};
		}
	}
}
