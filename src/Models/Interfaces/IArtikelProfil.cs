/*
 * COM-visible contract for an article label profile: a settable name, a read-only ID and standard
 * flag, its categories, and methods that take an OfficeLine Mandant, load by profile ID and save.
 */
using Sagede.OfficeLine.Interop90;
using System.Runtime.InteropServices;

namespace zenlera.Etikettierung.Models.Interfaces
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public interface IArtikelProfil
    {
        string Bezeichnung { get; set; }
        int ProfilID { get; }
        bool IstStandardprofil { get; }

        ArtikelProfilKategorieCollection Kategorien { get; }

        void InitOL(Mandant _Mandant);
        void Load(int _ProfilID);
        void Save();
    }
}
