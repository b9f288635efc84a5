/*
 * Reads and writes the label-printing data of a client database and turns it into the objects the
 * label code prints from. Label layouts and printer blobs live in netEtikett, and documents are
 * loaded with their positions and, for sales documents, every bill-of-material level beneath them.
 * Article searches, article groups and article profiles with their per-category label settings are
 * also read and saved here. Each method builds its own command from AppCore.Mandant, so the class
 * keeps no state, and each write runs in a Mandant transaction that is committed or rolled back
 * and rethrown. Quantity formulas go from SetMengenberechnung to setMengenberechnung,
 * GetMengenberechnung and getMengenberechnungQuery, then through DataTable.Compute.
 */
using combit.Reporting;
using zenlera.Etikettierung.Models;
using zenlera.Etikettierung.ViewModels;
using Sagede.OfficeLine.Data;
using Sagede.OfficeLine.Wawi.Tools;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace zenlera.Etikettierung.Core
{
    public class DBLayer
    {
        #region GetDataSet
        /// <summary>
        /// Runs a caller-supplied query with its parameters through a GenericRowSetAdapter on the
        /// client's main device and returns a new DataSet holding the result as one table named
        /// _TableName; _SingleRow is handed on to AddGenericRowSetAsTable. A blank query or table
        /// name throws ArgumentNullException before any database access.
        /// </summary>
        public System.Data.DataSet GetDataSet(string _Query, string _TableName, CommandParameterList _Params, bool _SingleRow = false)
        {
            if (String.IsNullOrWhiteSpace(_Query))
                throw new ArgumentNullException("_Query");

            if (String.IsNullOrWhiteSpace(_TableName))
                throw new ArgumentNullException("_TableName");

            System.Data.DataSet returnValue = new System.Data.DataSet();
            IGenericCommand command = AppCore.Mandant.CreateCommand();

            command.Prepare(_Query, _Params);

            GenericRowSet data = new GenericRowSet();
            GenericRowSetAdapter adapter = new GenericRowSetAdapter(AppCore.Mandant.MainDevice);
            adapter.SelectCommand = command;

            adapter.Fill(data);
            // An empty result is not returned as an empty table: it raises a plain Exception with
            // a German message, so callers expecting "maybe no rows" must catch it.
            if (data == null || data.Rows.Count == 0)
            {
                throw new System.Exception("Es konnten keine Datensätze gefunden werden.");
            }

            returnValue.AddGenericRowSetAsTable(data, _TableName, _SingleRow);

            return returnValue;
        }
        #endregion

        #region Label-Handling

        /// <summary>
        /// Loads the data-source query and project type of one label, matched by add-in, category,
        /// name and the current client, and writes them into the passed label object.
        /// </summary>
        public void GetLabelData(LLLabel _Label)
        {
            IGenericCommand command = AppCore.Mandant.CreateCommand();

            command.CommandText = "SELECT Datenquelle, ProjektTyp FROM netEtikett WHERE AddIn=@AddIn AND Kategorie=@Kategorie AND EtikettName=@EtikettName AND Mandant=@Mandant";
            command.AppendInParameter("AddIn", typeof(String), _Label.AddIn);
            command.AppendInParameter("EtikettName", typeof(String), _Label.LabelName);
            command.AppendInParameter("Kategorie", typeof(String), _Label.Category);
            command.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);

            using (IGenericReader reader = command.ExecuteReader())
            {
                // When no row matches, Query and ProjectType keep whatever values the label
                // already had; nothing signals the miss.
                if (reader.Read())
                {
                    _Label.Query = reader.GetString("Datenquelle");
                    // ProjektTyp is stored as an integer and cast straight to the LlProject enum,
                    // so the stored number must be a value of that enum.
                    _Label.ProjectType = (LlProject)reader.GetInt32("ProjektTyp");
                }
            }
        }

        /// <summary>
        /// Nur den Drucker aus der Datenbank holen
        /// </summary>
        public MemoryStream GetPrinter(LLLabel _Label)
        {
            // Delegates to the string overload using the label's add-in, category and name.
            return GetPrinter(_Label.AddIn, _Label.Category, _Label.LabelName);
        }

        /// <summary>
        /// Nur den Drucker aus der Datenbank holen
        /// </summary>
        public MemoryStream GetPrinter(string _AddIn, string _Category, string _LabelName)
        {
            MemoryStream printerStream = null;
            byte[] printer = null;

            IGenericCommand command = AppCore.Mandant.CreateCommand();

            command.CommandText = "SELECT Drucker FROM netEtikett WHERE AddIn=@AddIn AND Kategorie=@Kategorie AND EtikettName=@EtikettName AND Mandant=@Mandant";
            command.AppendInParameter("AddIn", typeof(String), _AddIn);
            command.AppendInParameter("EtikettName", typeof(String), _LabelName);
            command.AppendInParameter("Kategorie", typeof(String), _Category);
            command.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);

            using (IGenericReader reader = command.ExecuteReader())
            {
                if (reader.Read())
                    printer = reader.GetBytes("Drucker");
            }

            // A new stream is returned in every case; with no matching row or a null blob it is
            // empty. The position is reset to 0 so the caller can read at once, and the caller
            // owns disposal.
            printerStream = new MemoryStream();
            if (printer != null)
                printerStream.Write(printer, 0, printer.Length);

            printerStream.Seek(0, SeekOrigin.Begin);

            return printerStream;
        }

        /// <summary>
        /// Ein Etikett und einen "Arbeitsplatz-Drucker" aus der Datenbank holen
        /// </summary>
        public bool GetLabelPrinter(ref MemoryStream _Etikett, ref MemoryStream _Drucker, LLLabel _Label)
        {
            return GetLabelPrinter(ref _Etikett, ref _Drucker, _Label.AddIn, _Label.Category, _Label.LabelName);
        }

        /// <summary>
        /// Ein Etikett und einen "Arbeitsplatz-Drucker" aus der Datenbank holen
        /// </summary>
        public bool GetLabelPrinter(ref MemoryStream _Etikett, ref MemoryStream _Drucker, string _AddIn, string _Category, string _LabelName)
        {
            byte[] etikett = null;
            byte[] printer = null;

            IGenericCommand command = AppCore.Mandant.CreateCommand();

            command.CommandText = "SELECT Etikett, Drucker FROM netEtikett WHERE AddIn=@AddIn AND Kategorie=@Kategorie AND EtikettName=@EtikettName AND Mandant=@Mandant";
            command.AppendInParameter("AddIn", typeof(String), _AddIn);
            command.AppendInParameter("EtikettName", typeof(String), _LabelName);
            command.AppendInParameter("Kategorie", typeof(String), _Category);
            command.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);

            // Sequential access is requested, so the blobs must be read in the order they are
            // selected, Etikett before Drucker; swapping the two reads or the SELECT columns would
            // break under that mode.
            using (IGenericReader reader = command.ExecuteReader(GenericReaderBehaviour.SequentialAccess))
            {
                if (reader.Read())
                {
                    etikett = reader.GetBytes("Etikett");
                    printer = reader.GetBytes("Drucker");
                }
            }

            // The ref arguments are replaced by new streams; any stream the caller passed in is
            // neither written to nor disposed here.
            _Etikett = new MemoryStream();
            if (etikett != null)
                _Etikett.Write(etikett, 0, etikett.Length);

            _Etikett.Seek(0, SeekOrigin.Begin);

            _Drucker = new MemoryStream();
            if (printer != null)
                _Drucker.Write(printer, 0, printer.Length);

            _Drucker.Seek(0, SeekOrigin.Begin);

            // The result is true in every case, including when no row matched, in which case both
            // streams are empty.
            return true;
        }

        /// <summary>
        /// Ein Etikett und einen "Arbeitsplatz-Drucker" in der Datenbank speichern
        /// </summary>
        public bool SaveLabelPrinter(MemoryStream _Etikett, MemoryStream _Drucker, LLLabel _Label)
        {
            return SaveLabelPrinter(_Etikett, _Drucker, _Label.AddIn, _Label.Category, _Label.LabelName);
        }

        /// <summary>
        /// Ein Etikett und einen "Arbeitsplatz-Drucker" in der Datenbank speichern
        /// </summary>
        public bool SaveLabelPrinter(MemoryStream _Etikett, MemoryStream _Drucker, string _AddIn, string _Category, string _EtikettName)
        {
            // The transaction is opened on the shared Mandant, so any other command created from
            // it before commit runs inside this transaction too.
            AppCore.Mandant.BeginTransaction();
            try
            {
                IGenericCommand command = AppCore.Mandant.CreateCommand();

                // This is an UPDATE only: if no row matches the four keys, nothing is written, yet
                // the method still commits and returns true.
                command.CommandText = @"
UPDATE netEtikett SET Etikett=@Etikett, Drucker=@Drucker, LetzteAenderungAm=GETDATE(), LetzteAenderungVon=@Username
WHERE AddIn=@AddIn AND Kategorie=@Kategorie AND EtikettName=@EtikettName AND Mandant=@Mandant";

                // Both caller streams are left positioned at 0 afterwards; ToArray copies the
                // whole buffer regardless of position, so the blobs hold all bytes.
                _Etikett.Seek(0, SeekOrigin.Begin);
                _Drucker.Seek(0, SeekOrigin.Begin);

                command.AppendInParameter("AddIn", typeof(String), _AddIn);
                command.AppendInParameter("EtikettName", typeof(String), _EtikettName);
                command.AppendInParameter("Kategorie", typeof(String), _Category);
                command.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);
                command.AppendInParameter("Etikett", typeof(byte[]), _Etikett.ToArray());
                command.AppendInParameter("Drucker", typeof(byte[]), _Drucker.ToArray());
                command.AppendInParameter("Username", typeof(String), AppCore.Mandant.Benutzer.Name);

                // Updaten
                command.ExecuteNonQuery();

                AppCore.Mandant.CommitTransaction();
                return true;
            }
            catch (Exception)
            {
                // Any failure in building or running the update rolls back and rethrows the
                // original exception to the caller.
                AppCore.Mandant.RollbackTransaction();
                throw;
            }
        }

        /// <summary>
        /// Prints every active label assigned to the document code and entry type for this
        /// client, once per label, with the document's rows.
        /// </summary>
        public void PrintBelegEtiketten(int _BelID, short _Erfassungsart, string _Belegkennzeichen)
        {
            //Alle in netEtikettBelegkennzeichen dem entsprechnden Belegkz zuordnete Etiketten holen
            IGenericCommand command = AppCore.Mandant.CreateCommand();
            // Only assignments flagged Aktiv=1 for the given document code and entry type are
            // printed, and the client filter is applied on the label table.
            command.CommandText = @"

SELECT e.AddIn, e.Kategorie, e.EtikettName
FROM netEtikettBelegkennzeichen eb
	JOIN netEtikett e ON e.EtikettID=eb.EtikettID 
WHERE eb.Belegkennzeichen=@Belegkennzeichen AND eb.Erfassungsart=@Erfassungsart AND e.Mandant=@Mandant AND eb.Aktiv=1";
            command.AppendInParameter("Belegkennzeichen", typeof(string), _Belegkennzeichen);
            command.AppendInParameter("Erfassungsart", typeof(short), _Erfassungsart);
            command.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);

            using (IGenericReader reader = command.ExecuteReader())
            {
                // One parameter list, holding the client and the document id, is built once and
                // shared by every label printed in the loop, so each label's data-source query
                // must use only @Mandant and @BelID.
                CommandParameterList _Params = new CommandParameterList();
                _Params.Add("Mandant", typeof(short), AppCore.Mandant.Id);
                _Params.Add("BelID", typeof(int), _BelID);

                while (reader.Read())
                {
                    LLLabel _LL = new LLLabel(reader.GetString("AddIn"), reader.GetString("Kategorie"), reader.GetString("EtikettName"));
                    // Each label is printed while the reader over the assignment rows is still
                    // open; the false argument is passed unchanged to PrintLabel.
                    _LL.PrintLabel(_Params, false);
                }
            }
        }
        #endregion

        #region Etiketten-Stammdaten
        /// <summary>
        /// Returns the label names of one add-in and category for the current client, sorted by
        /// name.
        /// </summary>
        public List<string> GetEtiketten(string _AddIn, string _Category, bool _AddEmpty)
        {
            List<string> etiketten = new List<string>();

            // With _AddEmpty a null entry is put first, so a list bound to a selection can offer
            // "no label"; the database names follow it.
            if (_AddEmpty)
                etiketten.Add(null);

            IGenericCommand command = AppCore.Mandant.CreateCommand();

            command.CommandText = "SELECT EtikettName FROM netEtikett WHERE AddIn=@AddIn AND Kategorie=@Kategorie AND Mandant=@Mandant ORDER BY EtikettName";
            command.AppendInParameter("AddIn", typeof(String), _AddIn);
            command.AppendInParameter("Kategorie", typeof(String), _Category);
            command.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);

            using (IGenericReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                    etiketten.Add(reader.GetString("EtikettName"));
            }

            return etiketten;
        }
        #endregion

        #region Artikel
        /// <summary>
        /// Searches the client's articles with an optional filter, a 500-row cap and an active-only
        /// switch, returning one Artikel per row in article-number order.
        /// </summary>
        public List<Artikel> GetArtikel(vmArtikelSuche _vmArtikelSuche)
        {
            List<Artikel> returnValue = new List<Artikel>();

            IGenericCommand command = AppCore.Mandant.CreateCommand();
            string filter = "";
            if (!string.IsNullOrWhiteSpace(_vmArtikelSuche.FilterText))
            {
                // Unescaped '*' becomes the SQL wildcard '%', and an escaped '\*' then becomes a
                // literal '*'; for example "AB*12" turns into "AB%12" and "AB\*" into "AB*", and
                // EnsureEndsWith is then applied with "%". The text is bound as a parameter, not
                // concatenated.
                string filterText = Regex.Replace(_vmArtikelSuche.FilterText, @"(?<!\\)" + Regex.Escape("*"), "%").Replace(@"\*", "*").EnsureEndsWith("%");
                command.AppendInParameter("Filter", typeof(String), filterText);

                // The selected filter kind picks one column for the LIKE; any other kind falls
                // through to the default, which matches the pattern against all four columns at
                // once.
                switch (_vmArtikelSuche.FilterArt)
                {
                    case vmArtikelSuche.FilterArten.Artikelnummer:
                        filter = " AND a.Artikelnummer LIKE @Filter";
                        break;
                    case vmArtikelSuche.FilterArten.Artikelgruppe:
                        filter = " AND a.Artikelgruppe LIKE @Filter";
                        break;
                    case vmArtikelSuche.FilterArten.Matchcode:
                        filter = " AND a.Matchcode LIKE @Filter";
                        break;
                    case vmArtikelSuche.FilterArten.Bezeichnung:
                        filter = " AND a.Bezeichnung1 LIKE @Filter";
                        break;
                    default:
                        filter = " AND (a.Artikelnummer LIKE @Filter OR a.Artikelgruppe LIKE @Filter OR a.Matchcode LIKE @Filter OR a.Bezeichnung1 LIKE @Filter)";
                        break;
                }
            }

            // Only fixed fragments are concatenated: the TOP(500) cap, the active check (Aktiv=-1)
            // and the filter clause chosen above; the column list is what the Artikel constructor
            // reads from the reader.
            command.CommandText = @"SELECT" + (_vmArtikelSuche.Max500 ? " TOP(500)" : "") + " \ta.Artikelnummer, 0 AS AuspraegungID, a.Matchcode, a.Bezeichnung1, a.Bezeichnung2, a.Artikelgruppe, a.Basismengeneinheit, a.DezimalstellenBasis,\t\ta.Verkaufsmengeneinheit, a.DezimalstellenVK, a.UmrechnungsfaktorVK, a.Verkaufsmengeneinheit, a.UmrechnungsfaktorVPVK, a.USER_UmverpackungME,\t\ta.USER_UmrechnungUVME, a.Nachweispflicht, a.Chargenpflicht FROM KHKArtikel a WHERE a.Mandant=@Mandant"
                + (_vmArtikelSuche.NurAktiveArtikel ? " AND a.Aktiv=-1" : "")
                + filter + " ORDER BY a.Artikelnummer";
            command.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);

            using (IGenericReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                    returnValue.Add(new Artikel(reader));
            }

            return returnValue;
        }

        /// <summary>
        /// Maps each article group code to its description for the current client. The Dictionary
        /// keys on the group code, so a code returned twice would make Add throw an
        /// ArgumentException.
        /// </summary>
        public Dictionary<string, string> GetArtikelgruppen()
        {
            Dictionary<string, string> returnValue = new Dictionary<string, string>();

            IGenericCommand command = AppCore.Mandant.CreateCommand();

            command.CommandText = "SELECT Artikelgruppe, Bezeichnung FROM KHKArtikelgruppen WHERE Mandant=@Mandant ORDER BY Bezeichnung";
            command.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);

            using (IGenericReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                    returnValue.Add(reader.GetString("Artikelgruppe"), reader.GetString("Bezeichnung"));
            }

            return returnValue;
        }
        #endregion

        #region Belege, Positionen, Artikel
        /// <summary>
        /// Loads a document header from the sales or purchase table, then its article positions
        /// with their profile label settings, quantities and batch and serial number counts. For
        /// sales documents each position is followed by its bill-of-material lines.
        /// </summary>
        public vmBeleg GetBeleg(LabelType _Kategorie, Erfassungsart _Erfassungsart, int _BelID)
        {
            vmBeleg returnValue = null;
            IGenericCommand command = AppCore.Mandant.CreateCommand();

            // Erfassungsart.VerkaufsBeleg selects the sales table; every other value selects the
            // purchase table.
            string query = @"SELECT b.BelID, b.Belegjahr, b.Belegnummer, b.Belegart, b.A0Empfaenger, b.A0Matchcode, b.Liefertermin
								FROM " + (_Erfassungsart == Erfassungsart.VerkaufsBeleg ? "KHKVKBelege" : "KHKEKBelege") + @" b
								WHERE b.BelID=@BelID AND b.Mandant=@Mandant";

            command.CommandText = query;
            command.AppendInParameter("BelID", typeof(int), _BelID);
            command.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);
            using (IGenericReader reader = command.ExecuteReader(GenericReaderBehaviour.SequentialAccess))
            {
                if (reader.Read())
                    returnValue = new vmBeleg(_Erfassungsart, reader);
            }

            // A missing header ends the method with null before any position query is run.
            if (returnValue == null)
                return null;

            // A new command is created because the header command already carries its parameters
            // and text.
            command = AppCore.Mandant.CreateCommand();
            // Positionen holen
            query = @"SELECT pos.BelPosID, pos.Position, pos.Artikelnummer, pos.AuspraegungID, pos.Bezeichnung1, pos.Bezeichnung2, 
							pa.ProfilID, a.USER_Etikettierung, ISNULL(ak.VKPosEtikett, k.USER_VKPosEtikett) AS VKPosEtikettKundenspezifisch,
							pak.Mengenberechnung AS MengenberechnungBasis, pak.Etikett AS EtikettBasis, pak.Drucker AS DruckerBasis,
							pak2.Mengenberechnung AS MengenberechnungVerkauf, pak2.Etikett AS EtikettVerkauf, pak2.Drucker AS DruckerVerkauf,
							pak3.Mengenberechnung AS MengenberechnungVerpackung, pak3.Etikett AS EtikettVerpackung, pak3.Drucker AS DruckerVerpackung,";
            // Sales positions carry their own unit quantities; for purchase documents the sales
            // unit, packing unit and conversion factors come from the article master instead,
            // under the same aliases so vmPosition reads both alike.
            if (_Erfassungsart == Erfassungsart.VerkaufsBeleg)
                query += @"	pos.MengeBasiseinheit, pos.MengeVKEinheit, pos.MengeVKUmrechnung, pos.MengeVPEinheit, pos.MengeVPUmrechnung,
							(SELECT COUNT(*) FROM KHKVKBelegePositionenChargen WHERE BelPosID=pos.BelPosID AND Mandant=pos.Mandant) AS AnzahlChargen,
							(SELECT COUNT(*) FROM KHKVKBelegePositionenSerienNr WHERE BelPosID=pos.BelPosID AND Mandant=pos.Mandant) AS AnzahlSerienNr
						FROM KHKVKBelege b
							JOIN KHKVKBelegePositionen pos ON pos.BelID=b.BelID AND pos.Mandant=b.Mandant";
            else if (_Erfassungsart == Erfassungsart.EinkaufsBeleg)
                query += @"	pos.MengeBasiseinheit, a.Verkaufsmengeneinheit AS MengeVKEinheit, a.UmrechnungsfaktorVK AS MengeVKUmrechnung, a.VerpackungseinheitVK AS MengeVPEinheit, a.UmrechnungsfaktorVPVK AS MengeVPUmrechnung,
							(SELECT COUNT(*) FROM KHKEKBelegePositionenChargen WHERE BelPosID=pos.BelPosID AND Mandant=pos.Mandant) AS AnzahlChargen,
							(SELECT COUNT(*) FROM KHKEKBelegePositionenSerienNr WHERE BelPosID=pos.BelPosID AND Mandant=pos.Mandant) AS AnzahlSerienNr
						FROM KHKEKBelege b
							JOIN KHKEKBelegePositionen pos ON pos.BelID=b.BelID AND pos.Mandant=b.Mandant";
            // The profile and its three category rows are LEFT JOINed, so positions without a
            // profile still come back with NULL label settings; only rows with PosType=1 are
            // returned.
            query += @"	JOIN KHKArtikel a ON a.Artikelnummer=pos.Artikelnummer AND a.Mandant=pos.Mandant
							LEFT JOIN netEtikettenArtikelProfilArtikel pa ON pa.Artikelnummer=pos.Artikelnummer AND pa.Mandant=pos.Mandant
						 	LEFT JOIN netEtikettenArtikelProfilKategorie pak ON pak.ProfilID=pa.ProfilID AND pak.Kategorie=@Type
							LEFT JOIN netEtikettenArtikelProfilKategorie pak2 ON pak2.ProfilID=pa.ProfilID AND pak2.Kategorie=(@Type + 'Verkauf')
							LEFT JOIN netEtikettenArtikelProfilKategorie pak3 ON pak3.ProfilID=pa.ProfilID AND pak3.Kategorie=(@Type + 'Verpackung')
							LEFT JOIN KHKArtikelKunden ak ON ak.Kunde=b.A0Empfaenger AND ak.Artikelnummer=pos.Artikelnummer AND ak.Mandant=pos.Mandant AND ak.AuspraegungID=pos.AuspraegungID
							LEFT JOIN KHKKontokorrent k ON k.Kto=b.A0Empfaenger AND k.Mandant=b.Mandant
						WHERE b.BelID=@BelID AND b.Mandant=@Mandant AND pos.PosType=1";

            command.CommandText = query;
            command.AppendInParameter("BelID", typeof(int), _BelID);
            command.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);
            // @Type is the category string; the SQL builds the sales and packing categories by
            // appending the suffixes "Verkauf" and "Verpackung" to it.
            command.AppendInParameter("Type", typeof(string), _Kategorie.GetString());
            using (IGenericReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    vmPosition position = new vmPosition(reader, _Kategorie, reader.GetString("Position"));
                    returnValue.Positionen.Add(position);

                    // parentPos starts at 0 for every position and is passed by reference into the
                    // bill-of-material recursion.
                    int parentPos = 0;
                    // Bill-of-material lines exist only for sales positions; the walk starts at
                    // Referenz 0 under this position and uses its Position text as prefix.
                    if (_Erfassungsart == Erfassungsart.VerkaufsBeleg)
                        addVKPosStk(ref returnValue, position.BelPosID, 0, LabelType.VKPositionStueckliste, ref parentPos, 99, position.Position);        // Stücklisten immer mitauflösen
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Appends the bill-of-material lines of one sales position that hang under _Referenz, then
        /// recurses into each line with its own BelPosStID as the new reference. Lines are thus
        /// added depth-first, each directly followed by its components, and the recursion stops at
        /// a level that returns no rows.
        /// </summary>
        private void addVKPosStk(ref vmBeleg _Beleg, int _BelPosID, int _Referenz, LabelType _Kategorie, ref int _Index, int _AufloesungsTiefe = 0, string _PrefixPosition = null)
        {
            IGenericCommand command = AppCore.Mandant.CreateCommand();

            string query = @"SELECT stk.BelPosStID, stk.BelPosID, stk.Referenz, stk.Sortierung, stk.Artikelnummer, stk.Bezeichnung1, stk.Bezeichnung2,
									stk.AuspraegungID, stk.MengeFaktor, stk.MengeBasis, stk.MengeBasiseinheit, stk.MengeBasisNKS, pa.ProfilID, a.USER_Etikettierung,
									pak.Mengenberechnung AS MengenberechnungBasis, pak.Etikett AS EtikettBasis, pak.Drucker AS DruckerBasis
								FROM KHKVKBelegeStuecklisten stk
									LEFT JOIN netEtikettenArtikelProfilArtikel pa ON pa.Artikelnummer=stk.Artikelnummer AND pa.Mandant=stk.Mandant
									LEFT JOIN netEtikettenArtikelProfilKategorie pak ON pak.ProfilID=pa.ProfilID AND pak.Kategorie=@Type
									JOIN KHKArtikel a ON a.Artikelnummer=stk.Artikelnummer AND a.Mandant=stk.Mandant
								WHERE stk.BelPosID=@BelPosID AND stk.Referenz=@Referenz AND stk.Mandant=@Mandant
								ORDER BY stk.Sortierung";

            command.CommandText = query;
            command.AppendInParameter("Type", typeof(string), _Kategorie.GetString());
            command.AppendInParameter("BelPosID", typeof(int), _BelPosID);
            command.AppendInParameter("Referenz", typeof(int), _Referenz);
            command.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);
            using (IGenericReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    // The position label chains sort values: under position "3" a line with
                    // Sortierung 10 becomes "3-10", and its component with Sortierung 20 becomes
                    // "3-10-20". Without a prefix only the sort value is used.
                    string position = null;
                    if (_PrefixPosition != null)
                        position = string.Format("{0}-{1}", _PrefixPosition, reader.GetInt32("Sortierung"));
                    else
                        position = reader.GetInt32("Sortierung").ToString();
                    _Beleg.Positionen.Add(new vmPosition(reader, _Kategorie, position));
                    // The recursive call runs while this level's reader is still open, so each
                    // nesting level holds its own open reader.
                    addVKPosStk(ref _Beleg, _BelPosID, reader.GetInt32("BelPosStID"), _Kategorie, ref _Index, _AufloesungsTiefe - 1, position);
                }
            }
        }
        /// <summary>
        /// Builds a single position for an article variant, with its units and the base, sales and
        /// packing label settings of its profile for the given category; null when the variant is
        /// not found.
        /// </summary>
        public vmPosition GetPositionArtikel(LabelType _Kategorie, string _Artikelnummer, int _AuspraegungID, bool _MitVerkauf = true, bool _MitVerpackung = true)
        {
            IGenericCommand command = AppCore.Mandant.CreateCommand();

            command.CommandText = @"SELECT av.Artikelnummer, av.AuspraegungID, a.Bezeichnung1, a.Bezeichnung2, 
											pa.ProfilID, a.USER_Etikettierung,
											a.Basismengeneinheit AS MengeBasiseinheit,
											a.Verkaufsmengeneinheit AS MengeVKEinheit, a.UmrechnungsfaktorVK AS MengeVKUmrechnung, 
											a.VerpackungseinheitVK AS MengeVPEinheit, a.UmrechnungsfaktorVPVK AS MengeVPUmrechnung,
											pak.Mengenberechnung AS MengenberechnungBasis, pak.Etikett AS EtikettBasis, pak.Drucker AS DruckerBasis,
											pak2.Mengenberechnung AS MengenberechnungVerkauf, pak2.Etikett AS EtikettVerkauf, pak2.Drucker AS DruckerVerkauf,
											pak3.Mengenberechnung AS MengenberechnungVerpackung, pak3.Etikett AS EtikettVerpackung, pak3.Drucker AS DruckerVerpackung
										FROM KHKArtikelVarianten av
											JOIN KHKArtikel a ON a.Artikelnummer=av.Artikelnummer AND a.Mandant=av.Mandant
											LEFT JOIN netEtikettenArtikelProfilArtikel pa ON pa.Artikelnummer=av.Artikelnummer AND pa.Mandant=av.Mandant
						 					LEFT JOIN netEtikettenArtikelProfilKategorie pak ON pak.ProfilID=pa.ProfilID AND pak.Kategorie=@TypeBasis
											LEFT JOIN netEtikettenArtikelProfilKategorie pak2 ON pak2.ProfilID=pa.ProfilID AND pak2.Kategorie=@TypeVerkauf
											LEFT JOIN netEtikettenArtikelProfilKategorie pak3 ON pak3.ProfilID=pa.ProfilID AND pak3.Kategorie=@TypeVerpackung
										WHERE av.Artikelnummer=@Artikelnummer AND av.AuspraegungID=@AuspraegungID AND av.Mandant=@Mandant";

            // The sales and packing category names are formed by appending the suffix and then
            // passing the result through GetLabelTypeEnum before binding.
            command.AppendInParameter("TypeBasis", typeof(string), _Kategorie.GetString());
            command.AppendInParameter("TypeVerkauf", typeof(string), (_Kategorie.GetString() + "Verkauf").GetLabelTypeEnum());
            command.AppendInParameter("TypeVerpackung", typeof(string), (_Kategorie.GetString() + "Verpackung").GetLabelTypeEnum());
            command.AppendInParameter("Artikelnummer", typeof(string), _Artikelnummer);
            command.AppendInParameter("AuspraegungID", typeof(int), _AuspraegungID);
            command.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);
            using (IGenericReader reader = command.ExecuteReader(GenericReaderBehaviour.SequentialAccess))
                if (reader.Read())
                    return new vmPosition(reader, _Kategorie, null, _MitVerkauf, _MitVerpackung);

            return null;
        }

        /// <summary>
        /// Finds a document id from a number written as year, hyphen and number, in the sales or
        /// purchase table chosen by Erfassungsart.
        /// </summary>
        public int? GetBelID(string _Belegnummer, Erfassungsart _Erfassungsart)
        {
            IGenericCommand command = AppCore.Mandant.CreateCommand();

            // Both parts are cast to varchar before comparison, so the input must match that text
            // form exactly; if several documents match, the lowest BelID wins.
            command.CommandText = @"SELECT TOP(1) BelID FROM " + (_Erfassungsart == Erfassungsart.VerkaufsBeleg ? "KHKVKBelege" : "KHKEKBelege") + " WHERE CAST(Belegjahr AS varchar) + '-' + CAST(Belegnummer AS varchar) = @Belegnummer AND Mandant=@Mandant ORDER BY BelID";
            command.AppendInParameter("Belegnummer", typeof(string), _Belegnummer);
            command.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);
            using (IGenericReader reader = command.ExecuteReader())
                if (reader.Read())
                    if (reader.HasRows)
                        return reader.GetNullableInt32("BelID");

            return null;
        }
        #endregion

        #region Artikelprofile
        /// <summary>
        /// Loads the category settings of one profile keyed by label type; rows with a NULL
        /// category, or one that GetLabelTypeEnum maps to UNKNOWN, are skipped.
        /// </summary>
        public ArtikelProfilKategorieCollection GetArtikelProfilKategorien(int _ProfilID)
        {
            ArtikelProfilKategorieCollection returnValue = new ArtikelProfilKategorieCollection();

            IGenericCommand command = AppCore.Mandant.CreateCommand();

            // The REPLACE only affects sort order: "netFAPos" would sort between "netFA" and
            // "netFAVerkauf", but as "netFAZPos" it sorts after "netFAVerpackung".
            command.CommandText = "SELECT Kategorie, Etikett, Drucker, Mengenberechnung FROM netEtikettenArtikelProfilKategorie WHERE ProfilID=@ProfilID ORDER BY REPLACE(Kategorie, 'netFAPos', 'netFAZPos')";
            command.AppendInParameter("ProfilID", typeof(int), _ProfilID);
            using (IGenericReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    if (reader.IsDBNull("Kategorie"))
                        continue;

                    LabelType kategorie = reader.GetNullableString("Kategorie").GetLabelTypeEnum();
                    if (kategorie == LabelType.UNKNOWN)
                        continue;

                    ArtikelProfilKategorie p = new ArtikelProfilKategorie(kategorie)
                    {
                        Etikett = reader.GetNullableString("Etikett"),
                        Drucker = reader.GetNullableString("Drucker"),
                        Mengenberechnung = reader.GetNullableString("Mengenberechnung")
                    };

                    returnValue.Add(p.Typ, p);
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Returns the profile's description, or null when no profile has this id.
        /// </summary>
        public string GetArtikelProfilBezeichnung(int _ProfilID)
        {
            IGenericCommand command = AppCore.Mandant.CreateCommand();

            command.CommandText = "SELECT Bezeichnung FROM netEtikettenArtikelProfil WHERE ProfilID=@ProfilID";
            command.AppendInParameter("ProfilID", typeof(int), _ProfilID);
            using (IGenericReader reader = command.ExecuteReader(GenericReaderBehaviour.SequentialAccess))
                if (reader.Read())
                    return reader.GetString("Bezeichnung");

            return null;
        }

        /// <summary>
        /// Saves a profile and replaces all its category rows in one transaction; a null profile is
        /// ignored.
        /// </summary>
        public void SaveArtikelProfil(ArtikelProfil _Profil)
        {
            if (_Profil == null)
                return;

            try
            {
                AppCore.Mandant.BeginTransaction();
                IGenericCommand command = null;
                // ProfilID 0 marks a new profile: it must have a description, is inserted, and
                // receives the identity value read back via SCOPE_IDENTITY in the same batch.
                if (_Profil.ProfilID == 0)
                {
                    if (String.IsNullOrWhiteSpace(_Profil.Bezeichnung))
                        throw new Exception("Dieses Profil hat keine Bezeichnung");

                    command = AppCore.Mandant.CreateCommand();
                    command.CommandText = "INSERT INTO netEtikettenArtikelProfil (Mandant, Bezeichnung) VALUES (@Mandant, @Bezeichnung); SELECT CAST(SCOPE_IDENTITY() AS int) AS ID";
                    command.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);
                    command.AppendInParameter("Bezeichnung", typeof(string), _Profil.Bezeichnung);
                    using (IGenericReader reader = command.ExecuteReader(GenericReaderBehaviour.SequentialAccess))
                    {
                        if (reader.Read())
                            _Profil.SetNewProfilID(reader.GetInt32("ID"));
                    }
                }

                // All category rows of the profile are deleted and re-inserted from Kategorien, so
                // categories removed from the collection disappear from the database.
                command = AppCore.Mandant.CreateCommand();
                command.CommandText = "DELETE FROM netEtikettenArtikelProfilKategorie WHERE ProfilID=@ProfilID";
                command.AppendInParameter("ProfilID", typeof(int), _Profil.ProfilID);
                command.ExecuteNonQuery();

                command = AppCore.Mandant.CreateCommand();
                command.CommandText = "INSERT INTO netEtikettenArtikelProfilKategorie (ProfilID, Kategorie, Etikett, Drucker, Mengenberechnung) "
                                    + "VALUES (@ProfilID, @Kategorie, @Etikett, @Drucker, @Mengenberechnung)";

                foreach (ArtikelProfilKategorie pk in _Profil.Kategorien.Values)
                {
                    // The single insert command is reused, so its parameters are cleared before
                    // each category is bound.
                    command.ClearParameters();
                    command.AppendInParameter("ProfilID", typeof(int), _Profil.ProfilID);
                    command.AppendInParameter("Kategorie", typeof(string), pk.Typ.GetString());
                    command.AppendInParameter("Etikett", typeof(string), pk.Etikett);
                    command.AppendInParameter("Drucker", typeof(string), pk.Drucker);
                    command.AppendInParameter("Mengenberechnung", typeof(string), pk.Mengenberechnung);
                    command.ExecuteNonQuery();
                }

                AppCore.Mandant.CommitTransaction();
            }
            catch (Exception)
            {
                // Any failure, including the missing description, rolls back the new profile row
                // and the deletions together and rethrows.
                AppCore.Mandant.RollbackTransaction();
                throw;
            }
        }

        #endregion
        #region AnzahlBerechnung
        /// <summary>
        /// Computes the label counts of all three sub-labels of a position, base, sales and
        /// packing, one after the other.
        /// </summary>
        public void SetMengenberechnung(vmPosition _Position)
        {
            SetMengenberechnung(_Position, _Position.SubLabelBasis);
            SetMengenberechnung(_Position, _Position.SubLabelVerkauf);
            SetMengenberechnung(_Position, _Position.SubLabelVerpackung);
        }

        public void SetMengenberechnung(vmPosition _Position, ArtikelProfilKategorie _Kategorie)
        {
            // A sub-label without category settings is skipped.
            if (_Kategorie == null)
                return;
            CommandParameterList parameters = new CommandParameterList();
            parameters.Add("Mandant", typeof(short), AppCore.Mandant.Id);
            // The key parameter must match the WHERE clause of getMengenberechnungQuery for the
            // same type: article number and variant for article types, BelID for production
            // orders, BelPosStID for order and bill-of-material lines, and BelPosID for document
            // positions. Types not listed get only @Mandant.
            switch (_Kategorie.Typ)
            {
                case LabelType.Artikel:
                case LabelType.ArtikelVerkauf:
                case LabelType.ArtikelVerpackung:
                    parameters.Add("Artikelnummer", typeof(string), _Position.Artikelnummer);
                    parameters.Add("AuspraegungID", typeof(int), _Position.AuspraegungID);
                    break;
                case LabelType.netFA:
                case LabelType.netFAVerkauf:
                case LabelType.netFAVerpackung:
                case LabelType.SageFA:
                case LabelType.SageFAVerkauf:
                case LabelType.SageFAVerpackung:
                    parameters.Add("BelID", typeof(int), _Position.BelID);
                    break;
                case LabelType.netFAPos:
                case LabelType.netFAPosVerkauf:
                case LabelType.netFAPosVerpackung:
                case LabelType.VKPositionStueckliste:
                    parameters.Add("BelPosStID", typeof(int), _Position.BelPosStID);
                    break;
                case LabelType.EKPosition:
                case LabelType.EKPositionVerkauf:
                case LabelType.EKPositionVerpackung:
                case LabelType.VKPosition:
                case LabelType.VKPositionVerkauf:
                case LabelType.VKPositionVerpackung:
                    parameters.Add("BelPosID", typeof(int), _Position.BelPosID);
                    break;
            }
            setMengenberechnung(_Kategorie, parameters, _Position.Anzahl);
        }

        /// <summary>
        /// Evaluates the category's formula, if one is set, and stores the result rounded up to a
        /// whole number in AnzahlBerechnet.
        /// </summary>
        private void setMengenberechnung(ArtikelProfilKategorie _Kategorie, CommandParameterList _Params, int? _ArtikelMenge = null)
        {
            if (_Kategorie != null && !string.IsNullOrWhiteSpace(_Kategorie.Mengenberechnung))
            {
                string mengenberechnung = _Kategorie.Mengenberechnung;
                // The quantity placeholder is filled only for a positive quantity; with formula
                // "{[ArtikelMenge]} / 12" and quantity 30 the text becomes "30 / 12", 2.5 is
                // rounded up, and AnzahlBerechnet is 3. An unfilled placeholder cannot be
                // evaluated, giving null and so 0.
                if ((_ArtikelMenge ?? 0) > 0)
                    mengenberechnung = mengenberechnung.Replace("{[ArtikelMenge]}", _ArtikelMenge.ToString());
                _Kategorie.AnzahlBerechnet = (int)Math.Ceiling(GetMengenberechnung(_Kategorie.Typ, mengenberechnung, _Params) ?? 0m);
            }
        }

        /// <summary>
        /// Evaluates a formula whose {Table.Column} variables are read from the database row chosen
        /// by the label type and parameters. A blank formula gives 0, and an expression that cannot
        /// be computed gives null.
        /// </summary>
        public decimal? GetMengenberechnung(LabelType _Kategorie, string _Mengenberechnung, CommandParameterList _Params)
        {
            if (String.IsNullOrWhiteSpace(_Mengenberechnung))
                return 0m;

            // Die Berechnungsformel besteht aus Variablen
            Regex r = new Regex("(\\{[A-Za-z0-9_\\.]*\\})");

            // Regex extrahieren
            var variablen = new List<string>();
            var berechnung = _Mengenberechnung;
            // The pattern allows only letters, digits, underscore and dot inside the braces, so
            // "{[ArtikelMenge]}" is never treated as a variable. Each name is kept once, in order
            // of first appearance.
            for (Match m = r.Match(berechnung); m.Success; m = m.NextMatch())
            {
                string match = m.Value.Replace("{", "").Replace("}", "");
                if (!variablen.Contains(match))
                    variablen.Add(match);
            }

            if (variablen.Count > 0)
            {
                var command = AppCore.Mandant.CreateCommand();
                // The distinct names become the SELECT column list in place of "$1"; for
                // "{KHKArtikel.UmrechnungsfaktorVK} * 2" the query selects
                // KHKArtikel.UmrechnungsfaktorVK.
                command.Prepare(getMengenberechnungQuery(_Kategorie).Replace("$1", string.Join(", ", variablen)), _Params);

                using (IGenericReader reader = command.ExecuteReader(GenericReaderBehaviour.SequentialAccess))
                {
                    // Column i replaces variable i, which relies on the list order matching the
                    // SELECT order. NULL becomes 0, and invariant culture writes "1.5", so that
                    // formula becomes "1.5 * 2". With no row, the braces stay and evaluation
                    // fails.
                    if (reader.Read())
                        for (int i = 0; i < reader.FieldCount; i++)
                            berechnung = berechnung.Replace("{" + variablen[i] + "}", (reader.GetValue(i).ToDecimal() ?? 0m).ToString(System.Globalization.CultureInfo.InvariantCulture));
                }
            }

            // letztes Validieren, ob er diesen String ausrechnen kann
            try
            {
                // DataTable.Compute evaluates the substituted text as an expression; any parse or
                // evaluation error is caught and reported as null.
                object ergebnis = new System.Data.DataTable().Compute(berechnung, null);
                if (ergebnis == null)
                    return null;
                return ergebnis.ToDecimal() ?? 0m;
            }
            catch
            {
                return null;
            }
        }

        #region query
        /// <summary>
        /// Returns the query template for a label type, with "$1" as the column-list placeholder;
        /// each template joins the article, variant and, where present, document, customer account
        /// and article-customer tables, so formulas may reference their columns. Types not listed
        /// yield null.
        /// </summary>
        private string getMengenberechnungQuery(LabelType _Kategorie)
        {
            switch (_Kategorie)
            {
                case LabelType.Artikel:
                case LabelType.ArtikelVerkauf:
                case LabelType.ArtikelVerpackung:
                    return @"SELECT $1
								FROM KHKArtikelVarianten
									JOIN KHKArtikel ON KHKArtikel.Artikelnummer=KHKArtikelVarianten.Artikelnummer AND KHKArtikel.Mandant=KHKArtikelVarianten.Mandant
									JOIN KHKArtikelgruppen ON KHKArtikelgruppen.Artikelgruppe=KHKArtikel.Artikelgruppe AND KHKArtikelgruppen.Hauptartikelgruppe=KHKArtikel.Hauptartikelgruppe 
										AND KHKArtikelgruppen.VaterArtikelgruppe=KHKArtikel.Vaterartikelgruppe AND KHKArtikelgruppen.Mandant=KHKArtikel.Mandant
								WHERE KHKArtikelVarianten.Artikelnummer=@Artikelnummer AND KHKArtikelVarianten.AuspraegungID=@AuspraegungID AND KHKArtikelVarianten.Mandant=@Mandant";
                case LabelType.EKPosition:
                case LabelType.EKPositionVerkauf:
                case LabelType.EKPositionVerpackung:
                    return @"SELECT $1
								FROM KHKEKBelegePositionen
									JOIN KHKEKBelege ON KHKEKBelege.BelID=KHKEKBelegePositionen.BelID AND KHKEKBelege.Mandant=KHKEKBelegePositionen.Mandant
									JOIN KHKKontokorrent ON KHKKontokorrent.Kto=KHKEKBelege.A0Empfaenger AND KHKKontokorrent.Mandant=KHKEKBelege.Mandant
									LEFT JOIN KHKArtikelKunden ON KHKArtikelKunden.Kunde=KHKKontokorrent.Kto AND KHKArtikelKunden.Artikelnummer=KHKEKBelegePositionen.Artikelnummer 
										AND KHKArtikelKunden.Mandant=KHKEKBelegePositionen.Mandant AND KHKArtikelKunden.AuspraegungID=KHKEKBelegePositionen.AuspraegungID
									JOIN KHKArtikel ON KHKArtikel.Artikelnummer=KHKEKBelegePositionen.Artikelnummer AND KHKArtikel.Mandant=KHKEKBelegePositionen.Mandant
									JOIN KHKArtikelVarianten ON KHKArtikelVarianten.Artikelnummer=KHKEKBelegePositionen.Artikelnummer AND KHKArtikelVarianten.AuspraegungID=KHKEKBelegePositionen.AuspraegungID 
										AND KHKArtikelVarianten.Mandant=KHKEKBelegePositionen.Mandant
								WHERE KHKEKBelegePositionen.BelPosID=@BelPosID AND KHKEKBelegePositionen.Mandant=@Mandant";
                case LabelType.netFA:
                case LabelType.netFAVerkauf:
                case LabelType.netFAVerpackung:
                    return @"SELECT $1 
							FROM netFertigungFA 
								JOIN KHKArtikel ON KHKArtikel.Artikelnummer=netFertigungFA.Artikelnummer AND KHKArtikel.Mandant=netFertigungFA.Mandant
								JOIN KHKArtikelVarianten ON KHKArtikelVarianten.Artikelnummer=netFertigungFA.Artikelnummer AND KHKArtikelVarianten.AuspraegungID=netFertigungFA.AuspraegungID 
									AND KHKArtikelVarianten.Mandant=netFertigungFA.Mandant
							WHERE netFertigungFA.BelID=@BelID AND netFertigungFA.Mandant=@Mandant";
                case LabelType.netFAPos:
                case LabelType.netFAPosVerkauf:
                case LabelType.netFAPosVerpackung:
                    return @"SELECT $1
							FROM netFertigungIFAuftraegeStuecklisten
								JOIN netFertigungIFAuftraegeZusatz ON netFertigungIFAuftraegeZusatz.BelID=netFertigungIFAuftraegeStuecklisten.BelID AND netFertigungIFAuftraegeZusatz.Mandant=netFertigungIFAuftraegeStuecklisten.Mandant
								JOIN KHKArtikel ON KHKArtikel.Artikelnummer=netFertigungIFAuftraegeStuecklisten.Artikelnummer AND KHKArtikel.Mandant=netFertigungIFAuftraegeStuecklisten.Mandant
								JOIN KHKArtikelVarianten ON KHKArtikelVarianten.Artikelnummer=netFertigungIFAuftraegeStuecklisten.Artikelnummer AND KHKArtikelVarianten.AuspraegungID=netFertigungIFAuftraegeStuecklisten.AuspraegungID 
									AND KHKArtikelVarianten.Mandant=netFertigungIFAuftraegeStuecklisten.Mandant
							WHERE netFertigungIFAuftraegeStuecklisten.BelPosStID=@BelPosStID AND netFertigungIFAuftraegeStuecklisten.Mandant=@Mandant";
                case LabelType.SageFA:
                case LabelType.SageFAVerkauf:
                case LabelType.SageFAVerpackung:
                    return @"SELECT $1
							FROM KHKPpsFaBelege
								JOIN KHKArtikel ON KHKArtikel.Artikelnummer=KHKPpsFaBelege.Artikelnummer AND KHKArtikel.Mandant=KHKPpsFaBelege.Mandant
								JOIN KHKArtikelVarianten ON KHKArtikelVarianten.Artikelnummer=KHKPpsFaBelege.Artikelnummer AND KHKArtikelVarianten.AuspraegungID=KHKPpsFaBelege.AuspraegungID AND KHKArtikelVarianten.Mandant=KHKPpsFaBelege.Mandant
							WHERE KHKPpsFaBelege.BelID=@BelID AND KHKPpsFaBelege.Mandant=@Mandant";
                case LabelType.VKPosition:
                case LabelType.VKPositionVerkauf:
                case LabelType.VKPositionVerpackung:
                    return @"SELECT $1
							FROM KHKVKBelegePositionen
								JOIN KHKVKBelege ON KHKVKBelege.BelID=KHKVKBelegePositionen.BelID AND KHKVKBelege.Mandant=KHKVKBelegePositionen.Mandant
								JOIN KHKKontokorrent ON KHKKontokorrent.Kto=KHKVKBelege.A0Empfaenger AND KHKKontokorrent.Mandant=KHKVKBelege.Mandant
								LEFT JOIN KHKArtikelKunden ON KHKArtikelKunden.Kunde=KHKKontokorrent.Kto AND KHKArtikelKunden.Artikelnummer=KHKVKBelegePositionen.Artikelnummer 
									AND KHKArtikelKunden.Mandant=KHKVKBelegePositionen.Mandant AND KHKArtikelKunden.AuspraegungID=KHKVKBelegePositionen.AuspraegungID
								JOIN KHKArtikel ON KHKArtikel.Artikelnummer=KHKVKBelegePositionen.Artikelnummer AND KHKArtikel.Mandant=KHKVKBelegePositionen.Mandant
								JOIN KHKArtikelVarianten ON KHKArtikelVarianten.Artikelnummer=KHKVKBelegePositionen.Artikelnummer AND KHKArtikelVarianten.AuspraegungID=KHKVKBelegePositionen.AuspraegungID AND KHKArtikelVarianten.Mandant=KHKVKBelegePositionen.Mandant
							WHERE KHKVKBelegePositionen.BelPosID=@BelPosID AND KHKVKBelegePositionen.Mandant=@Mandant";
                case LabelType.VKPositionStueckliste:
                    return @"SELECT $1
							FROM KHKVKBelegeStuecklisten
								JOIN KHKVKBelegePositionen ON KHKVKBelegePositionen.BelPosID=KHKVKBelegeStuecklisten.BelPosID AND KHKVKBelegePositionen.Mandant=KHKVKBelegeStuecklisten.Mandant
								JOIN KHKVKBelege ON KHKVKBelege.BelID=KHKVKBelegeStuecklisten.BelID AND KHKVKBelege.Mandant=KHKVKBelegeStuecklisten.Mandant
								JOIN KHKKontokorrent ON KHKKontokorrent.Kto=KHKVKBelege.A0Empfaenger AND KHKKontokorrent.Mandant=KHKVKBelege.Mandant
								LEFT JOIN KHKArtikelKunden ON KHKArtikelKunden.Kunde=KHKKontokorrent.Kto AND KHKArtikelKunden.Artikelnummer=KHKVKBelegePositionen.Artikelnummer 
									AND KHKArtikelKunden.Mandant=KHKVKBelegePositionen.Mandant AND KHKArtikelKunden.AuspraegungID=KHKVKBelegePositionen.AuspraegungID
								JOIN KHKArtikel ON KHKArtikel.Artikelnummer=KHKVKBelegeStuecklisten.Artikelnummer AND KHKArtikel.Mandant=KHKVKBelegeStuecklisten.Mandant
								JOIN KHKArtikelVarianten ON KHKArtikelVarianten.Artikelnummer=KHKVKBelegeStuecklisten.Artikelnummer AND KHKArtikelVarianten.AuspraegungID=KHKVKBelegeStuecklisten.AuspraegungID 
									AND KHKArtikelVarianten.Mandant=KHKVKBelegeStuecklisten.Mandant
							WHERE KHKVKBelegeStuecklisten.BelPosStID=@BelPosStID AND KHKVKBelegeStuecklisten.Mandant=@Mandant";
                default:
                    return null;
            }
        }
        #endregion
        #endregion

        #region Artikelprofile
        /// <summary>
        /// Returns the client's profile named "[Standardprofil]", taking the lowest ProfilID if
        /// several exist, or null when there is none.
        /// </summary>
        public ArtikelProfil GetStandardArtikelprofil()
        {
            IGenericCommand command = AppCore.Mandant.CreateCommand();

            command.CommandText = "SELECT TOP(1) ProfilID, Bezeichnung FROM netEtikettenArtikelProfil WHERE Bezeichnung='[Standardprofil]' AND Mandant=@Mandant ORDER BY ProfilID";

            command.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);
            using (IGenericReader reader = command.ExecuteReader(GenericReaderBehaviour.SequentialAccess))
                if (reader.Read())
                    return new ArtikelProfil(reader);

            return null;
        }
        #endregion
        #region Zusatzeinstellungen
        /// <summary>
        /// Lists the active printer assignments of one label that apply to the given user and
        /// computer, where "*" in either column matches anyone.
        /// </summary>
        public List<LabelBenutzerDruckerzuordnung> GetLabelBenutzerDruckerzuordnung(string _AddIn, string _Kategorie, string _EtikettName, string _ComputerName, string _UserName)
        {
            using (var sqlReader = new SqlListReader<LabelBenutzerDruckerzuordnung>(AppCore.Mandant.MainDevice.GenericConnection))
            {
                // The ordering puts the most specific match first: an exact user ranks before a
                // "*" user, and then an exact computer before a "*" computer. Rows (user, *), (*,
                // computer) and (*, *) come back in that order.
                sqlReader.Command.CommandText = @"
SELECT ed.UserName, ed.ComputerName, ed.EtikettID, ed.Drucker 
FROM netEtikett e
	JOIN netEtikettDrucker ed ON ed.EtikettID=e.EtikettID
WHERE e.AddIn=@AddIn AND e.Kategorie=@Kategorie AND e.EtikettName=@EtikettName AND e.Mandant=@Mandant 
	AND ed.UserName IN ('*', @UserName) AND ed.ComputerName IN ('*', @ComputerName) AND ed.Aktiv=1
ORDER BY CASE WHEN ed.UserName='*' THEN 1 ELSE 0 END ASC, CASE WHEN ed.ComputerName='*' THEN 1 ELSE 0 END ASC";

                sqlReader.Command.AppendInParameter("AddIn", typeof(string), _AddIn);
                sqlReader.Command.AppendInParameter("Kategorie", typeof(string), _Kategorie);
                sqlReader.Command.AppendInParameter("EtikettName", typeof(string), _EtikettName);
                sqlReader.Command.AppendInParameter("UserName", typeof(string), _UserName);
                sqlReader.Command.AppendInParameter("ComputerName", typeof(string), _ComputerName);
                sqlReader.Command.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);

                // The list is built before the using block disposes the reader and its command.
                return sqlReader.GetList();
            }
        }
        #endregion
    }
}
