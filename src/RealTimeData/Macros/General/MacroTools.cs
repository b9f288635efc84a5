/*
 * Dispatches several label helper functions, chosen by the _Function parameter, that read their
 * inputs from and write their results into the same NamedParameters set. COPY_LABEL duplicates a
 * netEtikett row under a new name. NEW_GUID returns a fresh identifier. GET_DEFAULT_SQL looks up
 * the default data source SQL for an add-in and category, and CHECK_SQL test-runs a data source
 * statement. Every branch that queries uses the one command object created from the current
 * Mandant. Errors never escape: they set cancel, with only the message for a MessageException and
 * the full exception text for anything else.
 */
using System;
using System.Text;

using Sagede.OfficeLine.Shared.RealTimeData.MacroProcess;
using Sagede.Shared.RealTimeData.Common;
using Sagede.OfficeLine.Data;
using zenlera.Etikettierung.Core;

namespace zenlera.Etikettierung.RealTimeData.Macros.General
{
    public class MacroTools : MacroProcessBase
    {
        #region Properties 

        protected override string Name => this.GetType().Name;
        
        #endregion

        #region Methods

        protected override NamedParameters Execute(NamedParameters parameters, ref bool cancel, ref string cancelMessage)
        {
            try
            {
                IGenericCommand cmd = base.Mandant.CreateCommand();

                // The value is upper-cased with the invariant culture, so "copy_label" also
                // matches. A missing _Function yields null and falls through to the default
                // branch.
                switch (parameters.TryGetItem("_Function")?.Value?.ToUpperInvariant())
                {
                    case "COPY_LABEL":
                        // INSERT ... SELECT copies every listed column of the source label except
                        // the name and the two user columns, which come from parameters and the
                        // current user. If no row has that EtikettID, nothing is inserted and no
                        // error is raised.
                        cmd.CommandText = @"
INSERT INTO netEtikett (AddIn, Kategorie, EtikettName, Mandant, Datenquelle, AngelegtVon, LetzteAenderungVon, Etikett, Drucker, ProjektTyp) 
SELECT 
    AddIn, Kategorie, @EtikettName, Mandant, Datenquelle, @AngelegtVon, @LetzteAenderungVon, Etikett, Drucker, ProjektTyp 
FROM netEtikett
WHERE EtikettID=@EtikettID";

                        cmd.AppendInParameter("EtikettID", typeof(int), parameters.TryGetItem("_EtikettID")?.Value.ToInt());
                        cmd.AppendInParameter("EtikettName", typeof(string), parameters.TryGetItem("_EtikettName")?.Value);
                        cmd.AppendInParameter("AngelegtVon", typeof(string), base.Mandant.Benutzer.Name);
                        cmd.AppendInParameter("LetzteAenderungVon", typeof(string), base.Mandant.Benutzer.Name);

                        cmd.ExecuteNonQuery();
                        break;
                    case "NEW_GUID":
                        // Guid.ToString() gives the hyphenated 36-character form, which is written
                        // back as _GUID.
                        parameters.SetParameter("_GUID", Guid.NewGuid().ToString());
                        break;
                    case "GET_DEFAULT_SQL":
                        string kategorie = parameters.TryGetItem("_Kategorie")?.Value;
                        string addin = parameters.TryGetItem("_AddIn")?.Value;
                        // _AddIn is checked before _Kategorie, so when both are blank the error
                        // names _AddIn.
                        if (string.IsNullOrWhiteSpace(addin))
                            throw new ArgumentNullException("_AddIn");
                        if (string.IsNullOrWhiteSpace(kategorie))
                            throw new ArgumentNullException("_Kategorie");

                        // Holen des ersten SQL-Befehls
                        cmd.CommandText = "SELECT Datenquelle FROM netEtikettDatenquelle WHERE AddIn=@AddIn AND Kategorie=@Kategorie";
                        cmd.AppendInParameter("AddIn", typeof(string), addin);
                        cmd.AppendInParameter("Kategorie", typeof(string), kategorie);
                        // _Datenquelle is reset to an empty string first, so when no row matches
                        // the caller gets an empty string instead of the old value. Only the first
                        // matching row is used.
                        parameters.SetParameter("_Datenquelle", string.Empty);
                        using (IGenericReader rd = cmd.ExecuteReader(GenericReaderBehaviour.SingleResult))
                        {
                            if (rd.Read())
                                parameters.SetParameter("_Datenquelle", rd.GetString("Datenquelle"));
                        }
                        break;
                    case "CHECK_SQL":
                        // If _Datenquelle is missing, sql is null and the first Replace throws.
                        // The outer catch then reports a cancel with the full exception text.
                        string sql = parameters.TryGetItem("_Datenquelle")?.Value;

                        // Variablen durch irgendwas ersetzen
                        sql = sql.Replace("$CLAUSE_SERIENNUMMER$", "1=2");
                        // Each placeholder becomes the condition 1=2, which is never true, so the
                        // statement can be run without matching any rows.
                        sql = sql.Replace("$CLAUSE_CHARGE$", "1=2");
                        sql = sql.Replace("$WHERECLAUSE$", "1=2");

                        // SQL
                        cmd.CommandText = sql;

                        // Parameter
                        cmd.AppendInParameter("Mandant", typeof(short), null);
                        // These parameters, and Mandant above, are declared with null values so
                        // that references to them in the data source SQL resolve when the test
                        // statement runs.
                        cmd.AppendInParameter("Artikelnummer", typeof(string), null);
                        cmd.AppendInParameter("AuspraegungID", typeof(int), null);
                        cmd.AppendInParameter("PlatzID", typeof(int), null);
                        cmd.AppendInParameter("BelID", typeof(int), null);

                        // Ausführen
                        try
                        {
                            // The statement runs between BeginTransaction and RollbackTransaction,
                            // so the test run ends in a rollback whether it succeeds or fails.
                            base.Mandant.BeginTransaction();
                            cmd.ExecuteNonQuery();
                            base.Mandant.RollbackTransaction();
                        }
                        catch (Exception _ERR)
                        {
                            base.Mandant.RollbackTransaction();

                            // Re-raising as a MessageException makes the outer handler report only
                            // the database error message, without the stack trace.
                            throw new MessageException(_ERR.Message);
                        }

                        break;
                    default:
                        throw new NotImplementedException();
                }

                cancel = false;
                cancelMessage = string.Empty;
                return parameters;
            }
            catch (MessageException _ERR)
            {
                cancel = true;
                cancelMessage = _ERR.Message;
                return parameters;
            }
            catch (Exception _ERR)
            {
                cancel = true;
                cancelMessage = _ERR.ToString();
                return parameters;
            }
        }

        protected override void Prepare()
        {

        }
        #endregion
    }
}
