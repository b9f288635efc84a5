/*
 * COM-visible keyed collection of profile categories, looked up by LabelType or, through
 * ContainsString and ItemByString, by a string key.
 */
using zenlera.Etikettierung.Core;
using System.Runtime.InteropServices;

namespace zenlera.Etikettierung.Models.Interfaces
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public interface IArtikelProfilKategorieCollection
    {
        // standard
        ArtikelProfilKategorie this[LabelType _Key] { get; }

        // additional
        LabelType[] Keys { get; }
        /// <summary>
        /// The indexer has no setter, so Add and AddNew are the only ways this interface offers to
        /// insert an entry, and Remove deletes one by key.
        /// </summary>
        void Add(LabelType _Key, ArtikelProfilKategorie _Value);
        ArtikelProfilKategorie AddNew(LabelType _Key);
        bool Contains(LabelType _Key);
        bool ContainsString(string _Key);
        int Count();
        ArtikelProfilKategorie ItemByString(string _Key);
        void Remove(LabelType _Key);
    }
}
