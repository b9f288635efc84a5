/*
 * Checks that a document's labels print on demand, via the Belegkopf app-library call, and on
 * save, via the BelegPrintEtikettAuto macro, and that the designer saves a project back. Each test
 * seeds document 4711 in both mandants and four labels, each with its own printer and the same
 * document query. The labels are then linked to Belegkennzeichen and Erfassungsart with an active
 * flag. Results are judged by which spool files appear and what they contain.
 */
using System.Text;
using Host;
using Sagede.OfficeLine.Engine;
using Xunit;

namespace zenlera.Etikettierung.Tests
{
    /// <summary>Jobs 1 to 3: a document's labels, on demand and on save, and the designer.</summary>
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
            // Only labels 1 and 2 are active for VFR with Erfassungsart 1. Label 3 is inactive;
            // label 4 has VLI with 1 and VFR only with 2. So VFR/1 prints to exactly two printers.
            Exec("INSERT INTO netEtikettBelegkennzeichen (EtikettID, Belegkennzeichen, Erfassungsart, Aktiv) VALUES (1, 'VFR', 1, 1), (2, 'VFR', 1, 1), (3, 'VFR', 1, 0), (4, 'VLI', 1, 1), (4, 'VFR', 2, 1)");
        }

        private string Belegkopf(string _Handle, string _Kennzeichen)
        {
            // Erfassungsart is fixed at "1", so only the handle and the Kennzeichen vary between
            // tests.
            return Program.RunAppLibrary(Mandant, "PrintEtikett", "Belegkopf", new DataFields { { "Handle", _Handle }, { "Erfassungsart", "1" }, { "Kennzeichen", _Kennzeichen } });
        }

        private void AssertPrintedOnceEach()
        {
            foreach (string printer in new[] { "Versanddrucker", "Lagerdrucker" })
            {
                // Each printer must receive the document once, not once per matching label. Column
                // names appear in lower case in the output.
                Assert.Equal(1, Count(Printed(printer), "belid: 4711"));
                Assert.Contains("belegnummer: 15", Printed(printer));
            }
            // A null result means no spool file exists for that printer.
            Assert.Null(Printed("Inaktivdrucker"));
            Assert.Null(Printed("Anderedrucker"));
        }

        [Fact]
        public void Belegkopf_prints_each_active_label_of_the_Kennzeichen_once_with_the_documents_rows()
        {
            // An empty return string means every label printed without error.
            Assert.Equal("", Belegkopf("4711", "VFR"));
            AssertPrintedOnceEach();
        }

        [Fact]
        public void BelegPrintEtikettAuto_prints_the_documents_labels_on_save()
        {
            Macro("Belegerfassung.BelegPrintEtikettAuto", out bool cancel, out string message, "_BelID=4711", "_Erfassungsart=1", "_Belegkennzeichen=VFR");

            Assert.False(cancel, message);
            AssertPrintedOnceEach();
        }

        [Fact]
        public void Missing_document_values_print_nothing_and_do_not_cancel()
        {
            // A handle of "0", a blank Kennzeichen, or a missing _BelID all count as missing
            // values. Each one prints nothing and causes no error.
            Assert.Equal("", Belegkopf("0", "VFR"));
            Assert.Equal("", Belegkopf("4711", " "));
            Macro("Belegerfassung.BelegPrintEtikettAuto", out bool cancel, out string message, "_Erfassungsart=1", "_Belegkennzeichen=VFR");

            Assert.False(cancel);
            Assert.Equal("", message);
            // Even the spool folder must stay uncreated when nothing is printed.
            Assert.False(System.IO.Directory.Exists(Spool));
        }

        [Fact]
        public void A_failing_label_is_returned_as_text_and_cancels_the_macro()
        {
            // Breaking label 1's query makes it fail at print time, and the lower-cased table name
            // then shows up in the error text.
            Exec("UPDATE netEtikett SET Datenquelle='SELECT * FROM KeineTabelle' WHERE EtikettID=1");

            // Belegkopf returns the failure as text instead of throwing, while the macro turns it
            // into a cancel.
            Assert.Contains("keinetabelle", Belegkopf("4711", "VFR"));
            Macro("Belegerfassung.BelegPrintEtikettAuto", out bool cancel, out string message, "_BelID=4711", "_Erfassungsart=1", "_Belegkennzeichen=VFR");
            Assert.True(cancel);
            Assert.Contains("keinetabelle", message);
        }

        [Fact]
        public void DesignLabel_opens_the_designer_on_the_category_query_and_saves_the_project_back()
        {
            // Label "Versand" in VKBeleg is EtikettID 1, so the saved project is read back from
            // that row.
            string result = Program.RunAppLibrary(Mandant, "Etikettenstamm", "DesignLabel",
                new DataFields { { "AddIn", "zenlera.Etikettierung" }, { "Kategorie", "VKBeleg" }, { "EtikettName", "Versand" }, { "_Param1", "4711" } });

            Assert.Equal("", result);
            string project;
            using (var reader = Mandant.CreateCommand("SELECT Etikett, LetzteAenderungVon, LetzteAenderungAm FROM netEtikett WHERE EtikettID=1").ExecuteReader())
            {
                Assert.True(reader.Read());
                // The project bytes are read as UTF-8 text. The two checks after the block show
                // that its table comes from the category and its columns from the label's query,
                // in lower case.
                project = Encoding.UTF8.GetString(reader.GetBytes("Etikett"));
                Assert.Equal("Tester", reader.GetString("LetzteAenderungVon"));
                // The designer save must stamp both the user and the time of the change.
                Assert.False(reader.IsDBNull("LetzteAenderungAm"));
            }
            Assert.Contains("Table=VKBeleg", project);
            Assert.Contains("Columns=belid,belegnummer", project);
        }
    }
}
