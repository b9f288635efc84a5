/*
 * Runs as an Office Line AppLibrary macro with two functions chosen by FunctionName. EXPORT copies
 * a stored label's Etikett, Drucker and Datenquelle columns from netEtikett into three files named
 * after a path the user picks. DesignLabel fills a CommandParameterList according to the label
 * category and opens the label designer through LLLabel. AppCore.Mandant is set from the macro's
 * client before either branch runs. The result string is empty on success, holds only the message
 * for a MessageException and holds the full exception text otherwise.
 */
using System;
using System.Text;
using System.IO;

using Sagede.Core.Tools;
using Sagede.OfficeLine.Data;
using Sagede.OfficeLine.Engine;

using zenlera.Etikettierung.Core;
using zenlera.Etikettierung.Models;

namespace zenlera.Etikettierung.RealTimeData.AppLibraryExecute
{
	/// <summary>
	/// Erstes ernsthaftes Macro.
	/// Anlegen von Etiketten erfolgt hier.
	/// </summary>
	class Etikettenstamm : AppLibraryExecuteBase
	{
		/// <summary>
		/// Returns the runtime class name, so a derived class reports its own name.
		/// </summary>
		protected string Name
		{
			get
			{
				return this.GetType().Name;
			}
		}

		protected override string Execute()
		{
			try
			{
				//Mandant initialisieren
				AppCore.Mandant = this.Mandant;

				// Function names are matched case-sensitively, and an unknown name does nothing
				// and returns an empty string.
				switch (this.FunctionName)
				{
					#region EXPORT
					case "EXPORT":
						{
							string filepath = null;

							//Speicherort des Exports abfragen
							Stream myStream;
							System.Windows.Forms.SaveFileDialog saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();

							saveFileDialog1.Title = "Etikett speichern unter";
							saveFileDialog1.DefaultExt = "lbl";
							// Suggests the label name as the file name; a missing name gives just
							// ".lbl".
							saveFileDialog1.FileName = string.Format("{0}.lbl", this.Data["EtikettName"]);
							saveFileDialog1.InitialDirectory = @"C:\";
							saveFileDialog1.Filter = "Etikett (*.lbl)|*.lbl|Alle Dateien (*.*)|*.*";
							saveFileDialog1.FilterIndex = 0;

							// Cancelling the dialog skips the export; only the dispose below runs.
							if (saveFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
							{
								filepath = saveFileDialog1.FileName;
								// Both names take the chosen path shortened by three characters
								// and append new extensions. For example, C:\x\A.lbl yields
								// C:\x\A.lbp for the printer data and C:\x\A.sql for the data
								// source.
								string project = filepath.Left(filepath.Length - 3) + "lbp";
								string sql = filepath.Left(filepath.Length - 3) + "sql";

								//Daten aus netEtikett auslesen
								IGenericCommand command = this.Mandant.CreateCommand(project, false);
								// Restricted to this AddIn and the current client, and filtered by
								// category and label name taken from Data.
								command.CommandText = @"
SELECT Etikett, Drucker, Datenquelle FROM netEtikett WHERE AddIn='zenlera.Etikettierung' AND Kategorie=@Kategorie AND EtikettName=@Etikettname AND Mandant=@Mandant";
								command.AppendInParameter("Kategorie", typeof(string), this.Data["Kategorie"].ToString());
								command.AppendInParameter("EtikettName", typeof(string), this.Data["EtikettName"].ToString());
								command.AppendInParameter("Mandant", typeof(short), this.Mandant.Id);

								// If no row matches, these stay null, so the file writes below
								// throw and the catch returns the error text.
								byte[] label = null;
								byte[] drucker = null;
								string datenquelle = null;

								using (IGenericReader reader = command.ExecuteReader())
								{
									// Only the first matching row is read.
									if (reader.Read())
									{
										label = reader.GetBytes("Etikett");
										drucker = reader.GetBytes("Drucker");
										datenquelle = reader.GetString("Datenquelle");
									}
								}

								//OpenFile-Dialogbox
								if ((myStream = saveFileDialog1.OpenFile()) != null)
									myStream.Close();

								//Daten exportieren
								File.WriteAllBytes(filepath, label);
								// The printer bytes go to the .lbp file and the data-source text
								// to the .sql file; existing files are overwritten.
								File.WriteAllBytes(project, drucker);
								File.WriteAllText(sql, datenquelle);
							}

							saveFileDialog1.Dispose();
							break;
						}
					#endregion
					case "DesignLabel":
						{
							// A missing category yields null, which makes ToUpperInvariant below
							// throw; the catch then returns the exception text.
							string kategorie = this.Data["Kategorie"]?.ToString();

							//Designer öffnen
							CommandParameterList _Params = new CommandParameterList();
							LLLabel _LL;

							// Upper-casing makes the category match case-insensitive ("Artikel"
							// matches ARTIKEL). Categories without a branch, or with an empty
							// branch, open the designer with an empty parameter list.
							switch (kategorie.ToUpperInvariant())
							{
								///Adresse drucken 
								case "ADRESSE":
									// SQL-Parameter setzen
									_Params.Add("$WHERECLAUSE$", typeof(string), "KHKAdressen.Adresse=@Adresse");
									// The meaning of each _Param value depends on the category:
									// here _Param1 is the address, in ARTIKEL _Param1 and _Param2
									// are article number and AuspraegungID, and in ARTIKELKUNDE
									// the customer comes first.
									_Params.Add("Adresse", typeof(int), this.MacroTempVars["_Param1"]);
									_Params.Add("Mandant", typeof(short), this.Mandant.Id);

									break;
								///Artikelstamm drucken
								case "ARTIKEL":
									// SQL-Parameter setzen
									_Params.Add("$WHERECLAUSE$", typeof(string), "KHKArtikel.Artikelnummer=@Artikelnummer AND KHKArtikelVarianten.AuspraegungID=@AuspraegungID");
									_Params.Add("Artikelnummer", typeof(string), this.MacroTempVars["_Param1"]);
									_Params.Add("AuspraegungID", typeof(int), this.MacroTempVars["_Param2"]);
									_Params.Add("Mandant", typeof(short), this.Mandant.Id);
									// 1=1 is always true, so these serial-number and batch clauses
									// do not narrow the rows while designing.
									_Params.Add("$CLAUSE_SERIENNUMMER$", typeof(string), "1=1");
									_Params.Add("$CLAUSE_CHARGE$", typeof(string), "1=1");

									break;
								///Artikelstammkunde drucken  
								case "ARTIKELKUNDE":
									// SQL-Parameter setzen
									_Params.Add("$WHERECLAUSE$", typeof(string), "KHKArtikelKunden.Artikelnummer=@Artikelnummer AND KHKArtikelKunden.AuspraegungID=@AuspraegungID AND KHKArtikelKunden.Kunde=@Kunde");
									_Params.Add("Kunde", typeof(string), this.MacroTempVars["_Param1"]);
									_Params.Add("Artikelnummer", typeof(string), this.MacroTempVars["_Param2"]);
									_Params.Add("Mandant", typeof(short), this.Mandant.Id);
									// Only this branch converts AuspraegungID with ToInt; the
									// other branches pass the raw MacroTempVars value with type
									// int.
									_Params.Add("AuspraegungID", typeof(int), this.MacroTempVars["_Param3"].ToInt());

									break;
								///Artikelstamm VK-Preis
								case "ARTIKELVKPREIS":

									break;
								///Beleg EK 
								case "EKBELEG":
									// Mandant
									_Params.Add("Mandant", typeof(short), this.Mandant.Id);
									// BelID
									_Params.Add("BelID", typeof(int), this.MacroTempVars["_Param1"]);
									break;
								// Position EK
								case "EKPOSITION":
									// SQL-Parameter setzen 
									_Params.Add("$WHERECLAUSE$", typeof(string), "KHKEKBelege.BelID=@BelID");
									_Params.Add("Mandant", typeof(short), this.Mandant.Id);
									// BelID
									_Params.Add("BelID", typeof(int), this.MacroTempVars["_Param1"]);
									// SERIENNUMMER
									_Params.Add("$CLAUSE_SERIENNUMMER$", typeof(string), "1 = 1");
									// CHARGE
									_Params.Add("$CLAUSE_CHARGE$", typeof(string), "1 = 1");

									break;
								///Inventurliste drucken
								case "INVENTUR":

									// Looks up the article's PlatzID first so it can be passed as
									// a parameter alongside the article.
									IGenericCommand command = this.Mandant.CreateCommand("SELECT PlatzID FROM KHKArtikel WHERE Artikelnummer=@Artikelnummer AND Mandant=@Mandant");
									command.AppendInParameter("Artikelnummer", typeof(string), this.MacroTempVars["_Param1"]);
									command.AppendInParameter("Mandant", typeof(short), this.Mandant.Id);

									// Stays 0 when no article row is found.
									int platzID = 0;
									using (IGenericReader reader = command.ExecuteReader(GenericReaderBehaviour.SequentialAccess))
									{
										if (reader.Read())
											platzID = reader.GetInt32("PlatzID");
									}

									// SQL-Parameter setzen
									_Params.Add("Mandant", typeof(short), this.Mandant.Id);
									_Params.Add("Artikelnummer", typeof(string), this.MacroTempVars["_Param1"]);
									_Params.Add("AuspraegungID", typeof(int), this.MacroTempVars["_Param2"]);
									_Params.Add("PlatzID", typeof(int), platzID);

									break;
								case "KUNDE":
								// Customer and supplier share one branch, both filtered by account
								// number Kto.
								case "LIEFERANT":
									// SQL-Parameter setzen 
									_Params.Add("$WHERECLAUSE$", typeof(string), "KHKKontokorrent.Kto=@Kto");
									_Params.Add("Kto", typeof(string), this.MacroTempVars["_Param1"]);
									_Params.Add("Mandant", typeof(short), this.Mandant.Id);

									break;
								// Lagerplatz
								case "LAGER":
									// SQL-Parameter setzen
									_Params.Add("$WHERECLAUSE$", typeof(string), "KHKLagerplaetze.Kurzbezeichnung=@Kurzbezeichnung");
									// This branch reads _Param2, not _Param1, as the storage
									// location's short name.
									_Params.Add("Kurzbezeichnung", typeof(string), this.MacroTempVars["_Param2"]);
									_Params.Add("Mandant", typeof(short), this.Mandant.Id);

									break;
								// NEU
								case "NETFA":
									break;
								// NEU
								case "NETFAPOS":
									_Params.Add("Mandant", typeof(short), this.Mandant.Id);
									_Params.Add("BelID", typeof(int), this.MacroTempVars["_Param1"]);
									_Params.Add("$WHERECLAUSE$", typeof(string), "1 = 1");
									break;
								case "SAGEFA":
									_Params.Add("Mandant", typeof(short), this.Mandant.Id);
									// BelID
									_Params.Add("BelID", typeof(int), this.MacroTempVars["_Param1"]);
									// SERIENNUMMER
									_Params.Add("$CLAUSE_SERIENNUMMER$", typeof(string), "1 = 1");
									// CHARGE
									_Params.Add("$CLAUSE_CHARGE$", typeof(string), "1 = 1");

									break;
								// NEU
								case "SAGEFAPOS":
									break;
								case "SAGERUECKMELDUNG":
									break;
								// Beleg VK 
								case "VKBELEG":
									// Mandant
									_Params.Add("Mandant", typeof(short), this.Mandant.Id);
									// BelID
									_Params.Add("BelID", typeof(int), this.MacroTempVars["_Param1"]);

									break;
								// Position VK
								case "VKPOSITION":
									// SQL-Parameter setzen 
									_Params.Add("$WHERECLAUSE$", typeof(string), "KHKVKBelege.BelID=@BelID");
									_Params.Add("Mandant", typeof(short), this.Mandant.Id);
									// BelID
									_Params.Add("BelID", typeof(int), this.MacroTempVars["_Param1"]);
									// SERIENNUMMER
									_Params.Add("$CLAUSE_SERIENNUMMER$", typeof(string), "1=1");
									// CHARGE
									_Params.Add("$CLAUSE_CHARGE$", typeof(string), "1=1");

									break;
								case "VKPOSITIONSTUECKLISTE":
									_Params.Add("Mandant", typeof(short), this.Mandant.Id);
									// Limits the item list to rows with BelPosID 0.
									_Params.Add("$WHERECLAUSE$", typeof(string), "BelPosID = 0");
									break;
								///Packstueck drucken 
								case "VKPACKSTUECK":

									break;
								///VK Vorgaenge
								case "VKVORGANG":

									break;
							}

							// The constructor runs Load, which reads the default printer and label
							// data for AddIn, category and name. The boolean returned by
							// DesignLabel is not used.
							_LL = new LLLabel(this.Data["AddIn"]?.ToString(), kategorie, this.Data["EtikettName"]?.ToString());
							_LL.DesignLabel(_Params);

							break;
						}
				}
				return "";
			}
			catch (MessageException exp)
			{
				// A MessageException is reported by its message alone.
				return exp.Message;
			}
			catch (Exception exp)
			{
				// Any other exception is returned with its full text, including the stack trace.
				return exp.ToString();
			}
		}
	}
}
