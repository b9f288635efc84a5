/*
 * Checks the macros that the host's screens call, against rows seeded per test. Two customers
 * share account D10000, one in each mandant; there is also one label row for category Artikel and
 * a data source for that category. Each test runs a macro by name with Name=Value pairs, then
 * checks the cancel flag, the message, the parameters read back, or the database state.
 */
using System;
using Xunit;

namespace zenlera.Etikettierung.Tests
{
    /// <summary>Jobs 6 to 10: the macros that the host's screens call.</summary>
    public class MacroTests : DbTest
    {
        public MacroTests()
        {
            // The mandant 2 row has the same Kto, so getting '/logos/muster.png' back proves the
            // lookup stays in mandant 1.
            Exec("INSERT INTO KHKKontokorrent (Mandant, Kto, USER_PfadLogo, USER_VKPosEtikett) VALUES (1, 'D10000', '/logos/muster.png', 'KundeEtikett'), (2, 'D10000', '/logos/andere.png', 'Andere')");
            // No EtikettID is given, so the database assigns it. The COPY_LABEL test copies
            // _EtikettID=1 and expects "Regal", so this row must get ID 1.
            Exec("INSERT INTO netEtikett (AddIn, Kategorie, EtikettName, Mandant, Datenquelle, Etikett, Drucker, ProjektTyp) VALUES ('zenlera.Etikettierung', 'Artikel', 'Regal', 1, 'SELECT 1', '\\x0102', '\\x0304', 2)");
            // This is the category's default query, which GET_DEFAULT_SQL must return unchanged.
            Exec("INSERT INTO netEtikettDatenquelle (AddIn, Kategorie, Datenquelle) VALUES ('zenlera.Etikettierung', 'Artikel', 'SELECT Artikelnummer FROM KHKArtikel')");
        }

        [Fact]
        public void ArtikelKundeAfterUpdate_gives_the_customers_logo_and_position_label()
        {
            // _KundePfadLogo and _KundeVKPosEtikett are passed empty and read back after the call,
            // where they must hold mandant 1's values.
            var parameters = Macro("Artikelstamm.ArtikelKundeAfterUpdate", out bool cancel, out string message, "_Field=Kunde", "Kunde=D10000", "_KundePfadLogo=", "_KundeVKPosEtikett=");

            Assert.False(cancel, message);
            Assert.Equal("/logos/muster.png", parameters.TryGetItem("_KundePfadLogo").Value);
            Assert.Equal("KundeEtikett", parameters.TryGetItem("_KundeVKPosEtikett").Value);
        }

        [Fact]
        public void ArtikelKundeAfterUpdate_without_Kunde_cancels_with_a_message()
        {
            // The Kunde pair is left out, and the message must name the missing field.
            Macro("Artikelstamm.ArtikelKundeAfterUpdate", out bool cancel, out string message, "_Field=Kunde", "_KundePfadLogo=", "_KundeVKPosEtikett=");

            Assert.True(cancel);
            Assert.Contains("Kunde", message);
        }

        [Theory]
        [InlineData("General.MacroTools")]
        [InlineData("Artikelstamm.MacroTools")]
        public void MacroTools_NEW_GUID_gives_a_new_guid_and_an_unknown_function_cancels(string _Macro)
        {
            // The function is sent in lower case, "new_guid", so the macro must match function
            // names without regard to case.
            var parameters = Macro(_Macro, out bool cancel, out string message, "_Function=new_guid");
            Assert.False(cancel, message);
            Assert.True(Guid.TryParse(parameters.TryGetItem("_GUID").Value, out _));

            Macro(_Macro, out cancel, out message, "_Function=UNBEKANNT");
            Assert.True(cancel);
            // An unknown function must cancel, and the exception type's name must appear in the
            // message.
            Assert.Contains("NotImplementedException", message);
        }

        [Fact]
        public void COPY_LABEL_copies_the_label_under_the_new_name()
        {
            Macro("General.MacroTools", out bool cancel, out string message, "_Function=COPY_LABEL", "_EtikettID=1", "_EtikettName=Regal 2");

            Assert.False(cancel, message);
            // The self-join pairs "Regal" with a row of a different ID named "Regal 2" and
            // compares every other column, including the stored bytes. The count is exactly 1 only
            // if one faithful copy exists, created by user "Tester".
            Assert.Equal(1L, Scalar(@"SELECT COUNT(*) FROM netEtikett a JOIN netEtikett b ON b.EtikettID<>a.EtikettID
                WHERE a.EtikettName='Regal' AND b.EtikettName='Regal 2' AND b.AddIn=a.AddIn AND b.Kategorie=a.Kategorie AND b.Mandant=a.Mandant
                AND b.Datenquelle=a.Datenquelle AND b.Etikett=a.Etikett AND b.Drucker=a.Drucker AND b.ProjektTyp=a.ProjektTyp AND b.AngelegtVon='Tester'"));
        }

        [Fact]
        public void GET_DEFAULT_SQL_gives_the_categorys_data_source_and_needs_the_AddIn()
        {
            var parameters = Macro("General.MacroTools", out bool cancel, out string message, "_Function=GET_DEFAULT_SQL", "_AddIn=zenlera.Etikettierung", "_Kategorie=Artikel");
            Assert.False(cancel, message);
            Assert.Equal("SELECT Artikelnummer FROM KHKArtikel", parameters.TryGetItem("_Datenquelle").Value);

            // A single space counts as a missing _AddIn, and the message must name that parameter.
            Macro("General.MacroTools", out cancel, out message, "_Function=GET_DEFAULT_SQL", "_AddIn= ", "_Kategorie=Artikel");
            Assert.True(cancel);
            Assert.Contains("_AddIn", message);
        }

        [Fact]
        public void CHECK_SQL_runs_a_valid_query_without_changing_anything_and_cancels_an_invalid_one_with_the_databases_message()
        {
            // The query is an UPDATE with the @Mandant parameter and the $WHERECLAUSE$
            // placeholder. Running it must not cancel, yet the check below requires that no row
            // was changed.
            Macro("General.MacroTools", out bool cancel, out string message, "_Function=CHECK_SQL",
                "_Datenquelle=UPDATE KHKKontokorrent SET USER_PfadLogo='geaendert' WHERE Mandant=@Mandant OR $WHERECLAUSE$ OR 1=1");
            Assert.False(cancel, message);
            Assert.Equal(0L, Scalar("SELECT COUNT(*) FROM KHKKontokorrent WHERE USER_PfadLogo='geaendert'"));

            Macro("General.MacroTools", out cancel, out message, "_Function=CHECK_SQL", "_Datenquelle=SELECT Unbekannt FROM KHKArtikel WHERE $WHERECLAUSE$");
            Assert.True(cancel);
            // The message must be the database's own code and text, with the column name
            // lower-cased as the database reports it.
            Assert.Equal("42703: column \"unbekannt\" does not exist", message);
        }
    }
}
