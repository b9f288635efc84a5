using Host;
using Sagede.OfficeLine.Engine;
using Xunit;

namespace zenlera.Etikettierung.Tests
{
    /// <summary>Job 1: a document's labels, through PrintEtikett/Belegkopf as the host runs it.</summary>
    public class PrintTests : DbTest
    {
        private const string BelegQuery = "SELECT BelID, Belegnummer FROM KHKVKBelege WHERE BelID=@BelID AND Mandant=@Mandant";

        public PrintTests()
        {
            Exec("INSERT INTO KHKVKBelege (Mandant, BelID, Belegjahr, Belegnummer) VALUES (1, 4711, 2026, 15), (2, 4711, 2026, 99)");
            Label(1, "VKBeleg", "Versand", "Versanddrucker", BelegQuery);
            Label(2, "VKBeleg", "Lager", "Lagerdrucker", BelegQuery);
            Label(3, "VKBeleg", "Inaktiv", "Inaktivdrucker", BelegQuery);
            Label(4, "VKBeleg", "Andere", "Anderedrucker", BelegQuery);
            Exec("INSERT INTO netEtikettBelegkennzeichen (EtikettID, Belegkennzeichen, Erfassungsart, Aktiv) VALUES (1, 'VFR', 1, 1), (2, 'VFR', 1, 1), (3, 'VFR', 1, 0), (4, 'VLI', 1, 1), (4, 'VFR', 2, 1)");
        }

        private string Belegkopf(string _Handle, string _Kennzeichen)
        {
            return Program.RunAppLibrary(Mandant, "PrintEtikett", "Belegkopf", new DataFields { { "Handle", _Handle }, { "Erfassungsart", "1" }, { "Kennzeichen", _Kennzeichen } });
        }

        [Fact]
        public void Belegkopf_prints_each_active_label_of_the_Kennzeichen_once_with_the_documents_rows()
        {
            Assert.Equal("", Belegkopf("4711", "VFR"));

            foreach (string printer in new[] { "Versanddrucker", "Lagerdrucker" })
            {
                Assert.Equal(1, Count(Printed(printer), "belid: 4711"));
                Assert.Contains("belegnummer: 15", Printed(printer));
            }
            Assert.Null(Printed("Inaktivdrucker"));
            Assert.Null(Printed("Anderedrucker"));
        }
    }
}
