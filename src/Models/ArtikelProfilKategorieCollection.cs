/*
 * Dictionary of an article profile's categories, keyed by LabelType, with members shaped for COM
 * callers. Keys come as an array and Count as a method. The string lookups go through
 * GetLabelTypeEnum.
 */
using System.Collections.Generic;
using System.Linq;
using zenlera.Etikettierung.Core;
using zenlera.Etikettierung.Models.Interfaces;

namespace zenlera.Etikettierung.Models
{
	/// <summary>
	/// Categories of an article profile, keyed by label type
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	[System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
	public class ArtikelProfilKategorieCollection : Dictionary<LabelType, ArtikelProfilKategorie>, IArtikelProfilKategorieCollection
	{
		public new LabelType[] Keys => base.Keys.ToArray();

		public ArtikelProfilKategorie AddNew(LabelType _Key)
		{
			ArtikelProfilKategorie kategorie = new ArtikelProfilKategorie(_Key);
			// Dictionary.Add throws an ArgumentException when the type is already present.
			this.Add(_Key, kategorie);
			return kategorie;
		}

		public bool Contains(LabelType _Key)
		{
			return base.ContainsKey(_Key);
		}

		public bool ContainsString(string _Key)
		{
			return this.Contains(_Key.GetLabelTypeEnum());
		}

		/// <summary>
		/// Exposed as a method, like CommandParameterList.Count.
		/// </summary>
		public new int Count()
		{
			return base.Count;
		}

		/// <summary>
		/// Unrecognised text becomes UNKNOWN. ContainsString is then false unless an UNKNOWN entry
		/// exists, and this throws a KeyNotFoundException.
		/// </summary>
		public ArtikelProfilKategorie ItemByString(string _Key)
		{
			return this[_Key.GetLabelTypeEnum()];
		}

		public new void Remove(LabelType _Key)
		{
			base.Remove(_Key);
		}
	}
}
