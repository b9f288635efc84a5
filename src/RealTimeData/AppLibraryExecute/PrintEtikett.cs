using System;
using System.Text;

using Sagede.OfficeLine.Data;
using Sagede.OfficeLine.Engine;

using zenlera.Etikettierung.Core;
using zenlera.Etikettierung.Models;

namespace zenlera.Etikettierung.RealTimeData.AppLibraryExecute
{
	/// <summary>
	/// Mantis aufruf zum Etikettendrucken
	/// </summary>
	public class PrintEtikett : AppLibraryExecuteBase
	{
		/// <summary>
		/// Called when a document is saved. "Belegkopf" prints every active label assigned to the
		/// document's code and entry type for this client.
		/// </summary>
		protected override string Execute()
		{
			//Mandant initialisieren
			AppCore.Mandant = this.Mandant;

			try
			{
				switch (this.FunctionName)
				{
					case "Belegkopf":
						{
							//Suchkriterien holen
							int? belid = this.Data["Handle"].ToInt();
							int? erfassungsart = this.Data["Erfassungsart"].ToInt();
							string belegkz = this.Data["Kennzeichen"]?.ToString();

							// Prints nothing unless the handle and entry type are non-zero and the
							// code is not blank.
							if ((belid ?? 0) != 0 && (erfassungsart ?? 0) != 0 && !string.IsNullOrWhiteSpace(belegkz))
							{
								//Alle in netEtikettBelegkennzeichen dem entsprechnden Belegkz zuordnete Etiketten holen
								IGenericCommand command = this.Mandant.CreateCommand();
								command.CommandText = @"

SELECT e.AddIn, e.Kategorie, e.EtikettName
FROM netEtikettBelegkennzeichen eb
	JOIN netEtikett e ON e.EtikettID=eb.EtikettID 
WHERE eb.Belegkennzeichen=@Belegkennzeichen AND eb.Erfassungsart=@Erfassungsart AND e.Mandant=@Mandant AND eb.Aktiv=1";
								command.AppendInParameter("Belegkennzeichen", typeof(string), belegkz);
								command.AppendInParameter("Erfassungsart", typeof(short), erfassungsart);
								command.AppendInParameter("Mandant", typeof(short), ((WpfHostMandant)this.Mandant).Id);

								using (IGenericReader reader = command.ExecuteReader())
								{
									// One parameter list serves every label, so every template
									// receives only Mandant and BelID.
									CommandParameterList _Params = new CommandParameterList();
									_Params.Add("Mandant", typeof(short), ((WpfHostMandant)this.Mandant).Id);
									_Params.Add("BelID", typeof(int), belid);

									while (reader.Read())
									{
										LLLabel _LL = new LLLabel(reader.GetString("AddIn"), reader.GetString("Kategorie"), reader.GetString("EtikettName"));
										// Prints straight to the printer with no preview. The
										// number of copies is the label's Quantity, which defaults
										// to 1.
										_LL.PrintLabel(_Params, false);
									}
								}
							}
						}

						break;
				}
				return "";
			}
			catch (Exception exp)
			{
				// Errors are returned as text, and labels after a failing one are not printed.
				return exp.ToString();
			}
		}
	}
}
