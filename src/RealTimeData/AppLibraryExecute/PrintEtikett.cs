/*
 * Office Line AppLibrary macro whose only function, Belegkopf, reads a document handle, capture
 * type and document code from Data and passes them to AppCore.DBLayer.PrintBelegEtiketten. An
 * empty result means success, and any exception is returned as its full text.
 */
using System;
using System.Text;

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

							// Printing runs only when handle and capture type are non-zero and the
							// code is not blank; otherwise nothing happens and an empty string is
							// returned.
							if ((belid ?? 0) != 0 && (erfassungsart ?? 0) != 0 && !string.IsNullOrWhiteSpace(belegkz))
								AppCore.DBLayer.PrintBelegEtiketten((int)belid, (short)erfassungsart, belegkz);
						}

						break;
				}
				return "";
			}
			catch (Exception exp)
			{
				return exp.ToString();
			}
		}
	}
}
