/*
 * Wraps one reader row as a read-only record: the constructor copies its columns into get-only
 * properties once and formats the document number from year and number. The parameterless
 * constructor leaves all values at their defaults.
 */
using Sagede.OfficeLine.Data;
using Sagede.OfficeLine.Wawi.Tools;
using System;
using System.Collections.ObjectModel;
using System.Text;
using zenlera.Etikettierung.Core;

namespace zenlera.Etikettierung.ViewModels
{
    public class vmBeleg : vmBase
    {
        #region Properties
        public Erfassungsart Erfassungsart { get; }
        public int? BelID { get; }
        public string Belegnummer { get; }
        public string Belegart { get; }
        public string Kundennummer { get; }
        public string KundeMatchcode { get; }
        public DateTime? Liefertermin { get; }
        #endregion

        #region Constructor
        public vmBeleg() { }
        /// <summary>
        /// The reader must sit on a row with every column read below. Kundennummer comes from
        /// A0Empfaenger.
        /// </summary>
        public vmBeleg(Erfassungsart _Erfassungsart, IGenericReader _Reader)
        {
            Erfassungsart = _Erfassungsart;
            BelID = _Reader.GetInt32("BelID");
            Belegart = _Reader.GetString("Belegart");
            Kundennummer = _Reader.GetString("A0Empfaenger");
            KundeMatchcode = _Reader.GetString("A0Matchcode");
            Liefertermin = _Reader.GetDateTime("Liefertermin");

            //Belegnummer bilden
            var jahr = _Reader.GetInt16("Belegjahr");
            var nummer = _Reader.GetInt32("Belegnummer");
            // Year and number pass by ref, so the call may change the locals. Only the returned
            // string is kept.
            this.Belegnummer = AppCore.Mandant.WawiMethods.FormatBelegnummer(ref jahr, ref nummer);
        }
        #endregion

        #region Navigations-Properties
        /// <summary>
        /// Starts empty. Bound views are notified of later changes.
        /// </summary>
        public ObservableCollection<vmPosition> Positionen { get; } = new ObservableCollection<vmPosition>();
        #endregion
    }
}
