/*
 * Checks the data layer reached through AppCore.DBLayer: article search by filter kind, quantity
 * formulas and sub-label counts, parameterised queries, the article-group tree, and the label and
 * printer lookups. The constructor seeds groups and articles for Mandant 1, plus one group and one
 * article for Mandant 2 that every lookup must leave out. B-300 is inactive, and only A-100 has a
 * variant row and a proof flag.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using Xunit;
using zenlera.Etikettierung.Core;
using zenlera.Etikettierung.Models;
using zenlera.Etikettierung.ViewModels;

namespace zenlera.Etikettierung.Tests
{
    /// <summary>Jobs 14, 16, 18 and 20: the data layer's lookups and computations.</summary>
    public class DBLayerTests : DbTest
    {
        public DBLayerTests()
        {
            // A group whose parent is 'EMPTY' is top level; EISEN holds SCHRAUBEN and MUTTERN, and
            // FREMD belongs to Mandant 2.
            Exec(@"INSERT INTO KHKArtikelgruppen (Mandant, Hauptartikelgruppe, VaterArtikelgruppe, Artikelgruppe, Bezeichnung) VALUES
                (1, 'HG', 'EMPTY', 'EISEN', 'Eisenwaren'), (1, 'HG', 'EISEN', 'SCHRAUBEN', 'Schrauben'), (1, 'HG', 'EISEN', 'MUTTERN', 'Muttern'),
                (1, 'HG2', 'EMPTY', 'HOLZ', 'Holz'), (2, 'HG', 'EMPTY', 'FREMD', 'Anderer Mandant')");
            // Aktiv -1 means active and 0 inactive; A*200 carries a literal star for the escape
            // test, and A-100's factor 12.5 and Nachweispflicht 1 feed the formula and
            // serial-number checks.
            Exec(@"INSERT INTO KHKArtikel (Mandant, Artikelnummer, Matchcode, Bezeichnung1, Artikelgruppe, Hauptartikelgruppe, Vaterartikelgruppe, Aktiv, UmrechnungsfaktorVPVK, Nachweispflicht) VALUES
                (1, 'A-100', 'SCHRAUBE', 'Schraube M4', 'SCHRAUBEN', 'HG', 'EISEN', -1, 12.5, 1),
                (1, 'A*200', 'MUTTER', 'Mutter M4', 'MUTTERN', 'HG', 'EISEN', -1, 10, 0),
                (1, 'B-300', 'BRETT', 'Schraube alt', 'HOLZ', 'HG2', 'EMPTY', 0, 1, 0),
                (2, 'A-900', 'SCHRAUBE', 'Schraube M4', 'FREMD', 'HG', 'EMPTY', -1, 1, 0)");
            Exec("INSERT INTO KHKArtikelVarianten (Mandant, Artikelnummer, AuspraegungID) VALUES (1, 'A-100', 0)");
        }

        /// <summary>
        /// Returns the article numbers in result order; by default only active articles and at most
        /// 500.
        /// </summary>
        private static string[] Suche(vmArtikelSuche.FilterArten _Art, string _Text, bool _NurAktive = true, bool _Max500 = true)
        {
            var suche = new vmArtikelSuche { FilterArt = _Art, FilterText = _Text, NurAktiveArtikel = _NurAktive, Max500 = _Max500 };
            return AppCore.DBLayer.GetArtikel(suche).Select(a => a.Artikelnummer).ToArray();
        }

        [Fact]
        public void GetArtikel_finds_the_Mandants_active_articles_in_every_column()
        {
            // "*M4" matches both Bezeichnung1 values ending in M4, and A*200 comes before A-100
            // because '*' sorts before '-'.
            Assert.Equal(new[] { "A*200", "A-100" }, Suche(vmArtikelSuche.FilterArten.Alles, "*M4"));
            // SCHRAUBE hits A-100 only through Matchcode; B-300 is inactive and A-900 belongs to
            // another Mandant.
            Assert.Equal(new[] { "A-100" }, Suche(vmArtikelSuche.FilterArten.Alles, "SCHRAUBE"));
            // SeriennummerPflicht mirrors A-100's Nachweispflicht of 1.
            Assert.Equal(1, AppCore.DBLayer.GetArtikel(new vmArtikelSuche { FilterText = "A-1" }).Single().SeriennummerPflicht);
        }

        [Fact]
        public void GetArtikel_filter_kinds_look_in_their_column_with_star_as_wildcard_and_backslash_star_as_star()
        {
            // Without a star the text matches the start of the value; a leading star allows
            // anything before it, so "*0" finds both active numbers ending in 0.
            Assert.Equal(new[] { "A*200", "A-100" }, Suche(vmArtikelSuche.FilterArten.Artikelnummer, "A"));
            Assert.Equal(new[] { "A*200", "A-100" }, Suche(vmArtikelSuche.FilterArten.Artikelnummer, "*0"));
            // Backslash-star stands for a literal star, so only A*200 matches.
            Assert.Equal(new[] { "A*200" }, Suche(vmArtikelSuche.FilterArten.Artikelnummer, @"A\*"));
            Assert.Equal(new[] { "A*200" }, Suche(vmArtikelSuche.FilterArten.Matchcode, "MUT"));
            Assert.Equal(new[] { "A-100" }, Suche(vmArtikelSuche.FilterArten.Bezeichnung, "Schr"));
            Assert.Equal(new[] { "A-100" }, Suche(vmArtikelSuche.FilterArten.Artikelgruppe, "SCHR"));
            // Matching is case-sensitive: "SCHRAUBE" misses Bezeichnung1 "Schraube M4".
            Assert.Empty(Suche(vmArtikelSuche.FilterArten.Bezeichnung, "SCHRAUBE"));
        }

        [Fact]
        public void GetArtikel_gives_inactive_articles_and_more_than_500_only_when_asked()
        {
            // With inactive articles allowed, B-300's "Schraube alt" joins A-100.
            Assert.Equal(new[] { "A-100", "B-300" }, Suche(vmArtikelSuche.FilterArten.Bezeichnung, "Schraube", false));
            // 510 more active articles to pass the cap: 500 come back with it, all 510 without it.
            Exec("INSERT INTO KHKArtikel (Mandant, Artikelnummer, Aktiv) SELECT 1, 'C-' || n, -1 FROM generate_series(1, 510) n");
            Assert.Equal(500, Suche(vmArtikelSuche.FilterArten.Artikelnummer, "C-").Length);
            Assert.Equal(510, Suche(vmArtikelSuche.FilterArten.Artikelnummer, "C-", true, false).Length);
        }

        [Fact]
        public void GetMengenberechnung_fills_columns_from_the_categorys_query_and_computes()
        {
            // Parameters for the Artikel category's query, which fetches the row whose columns the
            // formula names.
            var parameters = new CommandParameterList();
            parameters.Add("Mandant", typeof(short), 1);
            parameters.Add("Artikelnummer", typeof(string), "A-100");
            parameters.Add("AuspraegungID", typeof(int), 0);

            // Each {table.column} reads from that row: 12.5 * 2 + 12.5 = 37.5.
            Assert.Equal(37.5m, AppCore.DBLayer.GetMengenberechnung(LabelType.Artikel, "{KHKArtikel.UmrechnungsfaktorVPVK} * 2 + {KHKArtikel.UmrechnungsfaktorVPVK}", parameters));
            // A blank formula gives 0, a syntax error gives null.
            Assert.Equal(0m, AppCore.DBLayer.GetMengenberechnung(LabelType.Artikel, " ", parameters));
            Assert.Null(AppCore.DBLayer.GetMengenberechnung(LabelType.Artikel, "{KHKArtikel.UmrechnungsfaktorVPVK} +* 2", parameters));
        }

        [Fact]
        public void A_positions_quantity_gives_each_sub_label_its_rounded_up_count_and_a_bad_formula_none()
        {
            Exec("INSERT INTO netEtikettenArtikelProfilArtikel (Artikelnummer, Mandant, ProfilID) VALUES ('A-100', 1, 7)");
            Exec(@"INSERT INTO netEtikettenArtikelProfilKategorie (ProfilID, Kategorie, Etikett, Mengenberechnung) VALUES
                (7, 'Artikel', 'Regal', '{[ArtikelMenge]} / {KHKArtikel.UmrechnungsfaktorVPVK}'), (7, 'ArtikelVerkauf', 'Karton', '{[ArtikelMenge]} * 2'),
                (7, 'ArtikelVerpackung', 'Palette', '{[ArtikelMenge]} +* 2')");
            vmPosition position = AppCore.DBLayer.GetPositionArtikel(LabelType.Artikel, "A-100", 0);

            // Setting the quantity fixes the sub-label counts: base 30 / 12.5 = 2.4 rounds up to
            // 3, sales 30 * 2 = 60, and the bad packaging formula leaves 0.
            position.Anzahl = 30;

            Assert.Equal("Regal", position.SubLabelBasis.Etikett);
            Assert.Equal(3, position.SubLabelBasis.Anzahl);
            Assert.Equal(60, position.SubLabelVerkauf.AnzahlBerechnet);
            Assert.Equal(0, position.SubLabelVerpackung.Anzahl);
        }

        [Fact]
        public void GetDataSet_replaces_placeholders_binds_the_other_parameters_and_refuses_an_empty_result()
        {
            var parameters = new CommandParameterList();
            // $WHERECLAUSE$ is replaced in the text while @Aktiv and @Mandant are bound; the
            // string "-1" is typed as short.
            parameters.Add("$WHERECLAUSE$", typeof(string), "Aktiv=@Aktiv");
            parameters.Add("Aktiv", typeof(short), "-1");
            parameters.Add("Mandant", typeof(short), 1);
            const string query = "SELECT Artikelnummer FROM KHKArtikel WHERE $WHERECLAUSE$ AND Mandant=@Mandant ORDER BY Artikelnummer";

            DataTable table = AppCore.DBLayer.GetDataSet(query, "Artikel", parameters).Tables["Artikel"];
            Assert.Equal(new object[] { "A*200", "A-100" }, table.Rows.Cast<DataRow>().Select(r => r[0]));
            // The fourth argument true limits the result to one row.
            Assert.Single(AppCore.DBLayer.GetDataSet(query, "Artikel", parameters, true).Tables[0].Rows);

            // Mandant 3 has no articles, so the empty result is refused with that message.
            parameters[2].Value = 3;
            Assert.Equal("Es konnten keine Datensätze gefunden werden.", Assert.Throws<Exception>(() => AppCore.DBLayer.GetDataSet(query, "Artikel", parameters)).Message);
        }

        [Fact]
        public void vmTreeView_holds_the_Mandants_groups_under_their_parent_groups()
        {
            // vmTreeView is not public, so it is reached by reflection and built through its
            // non-public constructor.
            Type type = typeof(TreeViewItem).Assembly.GetType("zenlera.Etikettierung.ViewModels.vmTreeView");
            var gruppen = (ObservableCollection<TreeViewItem>)type.GetProperty("Artikelgruppen").GetValue(Activator.CreateInstance(type, true));

            // Mandant 1's groups with parent EMPTY, sorted, form the top level; FREMD is left out.
            Assert.Equal(new[] { "EISEN", "HOLZ" }, gruppen.Select(g => g.Name));
            Assert.Equal(new[] { "MUTTERN", "SCHRAUBEN" }, gruppen[0].SubItems.Select(g => g.Name));
            // A group without children has null SubItems, not an empty collection.
            Assert.Null(gruppen[0].SubItems[0].SubItems);
            Assert.Null(gruppen[1].SubItems);
        }

        [Fact]
        public void Lookups_give_label_names_groups_and_the_most_specific_printer()
        {
            Label(1, "Artikel", "Regal", "-", "SELECT 1");
            Label(2, "Artikel", "Karton", "-", "SELECT 1");
            Exec("INSERT INTO netEtikett (EtikettID, AddIn, Kategorie, EtikettName, Mandant) VALUES (3, 'zenlera.Etikettierung', 'Artikel', 'Fremd', 2)");
            // For user Tester on PC1, label 1 has three matching active rows: the Tester/PC1 row
            // is inactive, Andere is another user, and labels 2 and 3 are other labels.
            Exec(@"INSERT INTO netEtikettDrucker (EtikettID, UserName, ComputerName, Drucker, Aktiv) VALUES
                (1, '*', '*', 'Alle', 1), (1, '*', 'PC1', 'Rechner', 1), (1, 'Tester', '*', 'Benutzer', 1), (1, 'Tester', 'PC1', 'Aus', 0),
                (1, 'Andere', '*', 'Fremd', 1), (2, '*', '*', 'Karton', 1), (3, '*', '*', 'Mandant 2', 1)");

            // Asked with true, the sorted names follow a leading null entry; Fremd is left out as
            // Mandant 2's.
            Assert.Equal(new[] { null, "Karton", "Regal" }, AppCore.DBLayer.GetEtiketten("zenlera.Etikettierung", "Artikel", true));
            Assert.Equal(new[] { "EISEN", "HOLZ", "MUTTERN", "SCHRAUBEN" }, AppCore.DBLayer.GetArtikelgruppen().Keys.OrderBy(k => k));
            // Most specific first: the user's row, then the computer's, then the one for everyone.
            Assert.Equal(new[] { "Benutzer", "Rechner", "Alle" },
                AppCore.DBLayer.GetLabelBenutzerDruckerzuordnung("zenlera.Etikettierung", "Artikel", "Regal", "PC1", "Tester").Select(z => z.Drucker));
        }
    }
}
