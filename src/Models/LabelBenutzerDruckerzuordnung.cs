/*
 * Holds one printer assignment for a label, keyed by AddIn, category, label name, computer and
 * user.
 */
namespace zenlera.Etikettierung.Models
{
	public class LabelBenutzerDruckerzuordnung
	{
		public string AddIn { get; set; }
		public string Kategorie { get; set; }
		public string EtikettName { get; set; }

		public string ComputerName { get; set; }
		public string UserName { get; set; }

		public string Drucker { get; set; }
	}
}
