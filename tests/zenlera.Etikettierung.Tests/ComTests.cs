using System;
using System.IO;
using System.Linq;
using combit.Reporting;
using Xunit;
using zenlera.Etikettierung.Core;
using zenlera.Etikettierung.Models;
using zenlera.Etikettierung.Tools;
using zenlera.Etikettierung.ViewModels;
using Erfassungsart = Sagede.OfficeLine.Wawi.Tools.Erfassungsart;
using Interop = Sagede.OfficeLine.Interop90;

namespace zenlera.Etikettierung.Tests
{
    /// <summary>Jobs 11 to 13 and 15: the COM classes as the host's scripts use them.</summary>
    public class ComTests : DbTest
    {
        /// <summary>
        /// The add-in name under which LLLabel.Load looks up the stored labels.
        /// </summary>
        private const string AddIn = "zenlera.Etikettierung";

        public ComTests()
        {
            // Two customers, so the printing tests can show that the WHERE clause from KundeParams
            // keeps D20000 out.
            Exec("INSERT INTO KHKKontokorrent (Mandant, Kto, USER_PfadLogo) VALUES (1, 'D10000', '/logos/muster.png'), (1, 'D20000', '/logos/zweite.png')");
            // One label in category Kunde, named Adressetikett, which the tests expect to carry
            // Etikettendrucker as its default printer; $WHERECLAUSE$ is left for the caller's
            // parameters to fill.
            Label(1, "Kunde", "Adressetikett", "Etikettendrucker", "SELECT Kto, USER_PfadLogo FROM KHKKontokorrent WHERE $WHERECLAUSE$ AND Mandant=@Mandant");
            // ProjektTyp 2 is read back as LlProject.List, whose value is 2, and the design test
            // expects "Project=List" from it.
            Exec("UPDATE netEtikett SET ProjektTyp=2");
        }

        /// <summary>
        /// Binds the label to the test Mandant wrapped as the host's scripts hold it, then loads
        /// the stored label by add-in, category and name.
        /// </summary>
        private LLLabel LoadLabel(string _Name)
        {
            var label = new LLLabel();
            label.InitOL(new Interop.Mandant(Mandant));
            label.Load(AddIn, "Kunde", _Name, 2);
            return label;
        }

        private static CommandParameterList KundeParams()
        {
            var parameters = new CommandParameterList();
            parameters.Add("Mandant", "System.Int16", 1);
            parameters.Add("$WHERECLAUSE$", typeof(string), "Kto=@Kto");
            parameters.Add("Kto", typeof(string), "D10000");
            return parameters;
        }

        [Fact]
        public void LLLabel_loads_the_stored_label_and_prints_previews_designs_and_exports_its_data()
        {
            LLLabel label = LoadLabel("Adressetikett");
            Assert.Equal(LlProject.List, label.ProjectType);
            Assert.StartsWith("SELECT Kto", label.Query);
            Assert.Equal("Etikettendrucker", label.DefaultPrinter);

            Assert.True(label.PrintLabel(KundeParams(), false));
            Assert.True(label.PrintLabel(KundeParams(), true));
            // Design writes the project back into netEtikett.Etikett, which the last assertion
            // reads.
            Assert.True(label.DesignLabel(KundeParams()));
            string export = Path.Combine(Spool, "export.txt");
            Assert.True(label.ExportLabel(KundeParams(), LlExportTarget.Text, export));

            // Each spool file is expected to hold the D10000 row twice and never the other
            // customer's row.
            string printed = Printed("Etikettendrucker");
            Assert.Equal(2, Count(printed, "kto: D10000"));
            Assert.DoesNotContain("D20000", printed);
            Assert.Equal(2, Count(Printed("Preview"), "user_pfadlogo: /logos/muster.png"));
            Assert.Contains("kto: D10000", File.ReadAllText(export));
            Assert.Equal("Project=List\nTable=Kunde\nColumns=kto,user_pfadlogo\n", System.Text.Encoding.UTF8.GetString((byte[])Scalar("SELECT Etikett FROM netEtikett")).Replace("\r", ""));
        }

        [Fact]
        public void LLLabel_takes_the_default_printer_only_from_a_stored_DeviceName_line()
        {
            // The printer setting is stored as UTF-16 text. Only the first DeviceName line counts,
            // trimmed of its blanks, so "Device" and the second DeviceName are ignored and Printer
            // reads "Lager 2".
            Exec("UPDATE netEtikett SET Drucker=@p0", System.Text.Encoding.Unicode.GetBytes("[ELP]\r\nDevice=\"Falsch\"\r\n  DeviceName=\"Lager 2\"  \r\nDeviceName=\"Zweiter\"\r\n"));
            Assert.Equal("Lager 2", LoadLabel("Adressetikett").Printer);

            Exec("UPDATE netEtikett SET Drucker=NULL");
            LLLabel label = LoadLabel("Adressetikett");
            Assert.Null(label.DefaultPrinter);
            Assert.True(label.PrintLabel(KundeParams(), false));
            Assert.Contains("kto: D10000", Printed("Standard"));
        }

        [Fact]
        public void Functions_convert_label_types()
        {
            // Conversions for script callers: name to enum, enum to name, enum to description, and
            // an unknown name to UNKNOWN.
            var functions = new Functions();
            Assert.Equal("VKPositionVerkauf", functions.GetLabelTypeString(LabelType.VKPositionVerkauf));
            Assert.Equal(LabelType.netFAPos, functions.GetLabelTypeEnum("netFAPos"));
            Assert.Equal("Einkaufsposition (Verpackung)", functions.GetLabelTypeDescription(LabelType.EKPositionVerpackung));
            Assert.Equal(LabelType.UNKNOWN, functions.GetLabelTypeEnum("Unsinn"));
        }

        [Fact]
        public void Label_type_names_round_trip_and_names_that_are_no_member_give_UNKNOWN()
        {
            // Null, blanks, a number and a comma list (both accepted by Enum.Parse), wrong case
            // and a trailing blank all give UNKNOWN, so only exact member names convert.
            foreach (string name in new[] { null, "", " ", "5", "vkposition", "VKPosition ", "Artikel,Kunde" })
                Assert.Equal(LabelType.UNKNOWN, name.GetLabelTypeEnum());
            // Every member's name converts back to the same member, UNKNOWN included.
            foreach (LabelType typ in Enum.GetValues(typeof(LabelType)))
                Assert.Equal(typ, typ.GetString().GetLabelTypeEnum());
        }

        /// <summary>
        /// A profile bound to the test Mandant, with one category naming a label and one holding a
        /// quantity formula.
        /// </summary>
        private ArtikelProfil NewProfil(string _Bezeichnung)
        {
            var profil = new ArtikelProfil { Bezeichnung = _Bezeichnung };
            profil.InitOL(new Interop.Mandant(Mandant));
            profil.Kategorien.AddNew(LabelType.VKPosition).Etikett = "Position";
            profil.Kategorien.AddNew(LabelType.VKPositionVerkauf).Mengenberechnung = "{[ArtikelMenge]}";
            return profil;
        }

        [Fact]
        public void ArtikelProfil_saves_loads_and_replaces_its_categories()
        {
            ArtikelProfil profil = NewProfil("Kleinteile");
            profil.Save();
            Assert.True(profil.ProfilID > 0);

            var loaded = new ArtikelProfil();
            loaded.Load(profil.ProfilID);
            Assert.Equal("Kleinteile", loaded.Bezeichnung);
            Assert.Equal(new[] { LabelType.VKPosition, LabelType.VKPositionVerkauf }, loaded.Kategorien.Keys.OrderBy(k => k).ToArray());
            Assert.Equal("Position", loaded.Kategorien.ItemByString("VKPosition").Etikett);

            // Removing one category, adding another and saving must replace the stored set and
            // update the one profile row instead of inserting a second.
            loaded.Kategorien.Remove(LabelType.VKPosition);
            loaded.Kategorien.AddNew(LabelType.EKPosition).Drucker = "Lager";
            loaded.Save();

            var reloaded = new ArtikelProfil();
            reloaded.Load(profil.ProfilID);
            Assert.Equal(new[] { LabelType.EKPosition, LabelType.VKPositionVerkauf }, reloaded.Kategorien.Keys.OrderBy(k => k).ToArray());
            Assert.Equal("{[ArtikelMenge]}", reloaded.Kategorien[LabelType.VKPositionVerkauf].Mengenberechnung);
            Assert.Equal(1L, Scalar("SELECT COUNT(*) FROM netEtikettenArtikelProfil"));
        }

        [Fact]
        public void A_new_ArtikelProfil_without_Bezeichnung_is_refused_and_nothing_is_written()
        {
            // A Bezeichnung of blanks only counts as missing.
            ArtikelProfil profil = NewProfil(" ");

            // Assert.Throws requires exactly Exception; the id stays 0 and neither the profile nor
            // its categories are written.
            Assert.Throws<Exception>(() => profil.Save());
            Assert.Equal(0, profil.ProfilID);
            Assert.Equal(0L, Scalar("SELECT COUNT(*) FROM netEtikettenArtikelProfil"));
            Assert.Equal(0L, Scalar("SELECT COUNT(*) FROM netEtikettenArtikelProfilKategorie"));
        }

        [Fact]
        public void vmPositionen_prints_the_active_positions_labels_from_the_Standardprofil_with_the_customer_label_as_base()
        {
            // D10000 names its own VKPosition label, which replaces the profile's Position label
            // as the base.
            Exec("UPDATE KHKKontokorrent SET USER_VKPosEtikett='Kundenetikett' WHERE Kto='D10000'");
            // Both documents are 2026-15; the one of Mandant 2 has no positions, so the prints
            // below show that only the test Mandant's document is loaded.
            Exec("INSERT INTO KHKVKBelege (Mandant, BelID, Belegjahr, Belegnummer, A0Empfaenger) VALUES (2, 4700, 2026, 15, 'D10000'), (1, 4711, 2026, 15, 'D10000')");
            Exec(@"INSERT INTO KHKVKBelegePositionen (Mandant, BelPosID, BelID, PosType, Position, Artikelnummer, AuspraegungID, MengeBasiseinheit, MengeVKEinheit, MengeVKUmrechnung) VALUES
                (1, 1, 4711, 1, '1', 'A-100', 0, 'Stk', 'Kar', 12), (1, 2, 4711, 1, '2', 'B-200', 0, 'Stk', 'Kar', 12)");
            // A-100 is marked -1 for labelling and B-200 0, so only A-100 prints; A-100's factor
            // 2.5 feeds the base formula.
            Exec("INSERT INTO KHKArtikel (Mandant, Artikelnummer, UmrechnungsfaktorVPVK, USER_Etikettierung) VALUES (1, 'A-100', 2.5, -1), (1, 'B-200', 1, 0)");
            Exec("INSERT INTO KHKArtikelVarianten (Mandant, Artikelnummer, AuspraegungID) VALUES (1, 'A-100', 0), (1, 'B-200', 0)");
            Exec("INSERT INTO netEtikettenArtikelProfil (Mandant, Bezeichnung) VALUES (1, '[Standardprofil]')");
            // The [Standardprofil] serves articles without their own profile: base 2.5 rounds up
            // to 3 copies, sales 12 / 10 = 1.2 rounds up to 2 copies on Versand.
            Exec(@"INSERT INTO netEtikettenArtikelProfilKategorie (ProfilID, Kategorie, Etikett, Drucker, Mengenberechnung) VALUES
                (1, 'VKPosition', 'Position', NULL, '{KHKArtikel.UmrechnungsfaktorVPVK}'), (1, 'VKPositionVerkauf', 'Karton', 'Versand', '{KHKVKBelegePositionen.MengeVKUmrechnung} / 10')");
            const string query = "SELECT Artikelnummer FROM KHKVKBelegePositionen WHERE $WHERECLAUSE$ AND Mandant=@Mandant";
            // Lager must stay unused because the customer label replaces Position, and Karton's
            // printer "-" gives way to the category's Versand.
            Label(2, "VKPosition", "Position", "Lager", query);
            Label(3, "VKPosition", "Kundenetikett", "Kundendrucker", query);
            Label(4, "VKPositionVerkauf", "Karton", "-", query);

            var positionen = new vmPositionen();
            positionen.Init(Mandant, LabelType.VKPosition, Erfassungsart.VKAuft);
            // Year-number form, as WawiMethods.FormatBelegnummer builds it.
            positionen.Belegnummer = "2026-15";
            positionen.PrintLabels(false);

            Assert.Equal(3, Count(Printed("Kundendrucker"), "artikelnummer: A-100"));
            Assert.Equal(2, Count(Printed("Versand"), "artikelnummer: A-100"));
            Assert.Null(Printed("Lager"));
            Assert.DoesNotContain("B-200", Printed("Kundendrucker") + Printed("Versand"));
        }

        [Fact]
        public void vmPositionen_keeps_an_empty_document_for_an_unknown_id_and_prints_a_packaging_label_without_a_sales_label()
        {
            Exec("INSERT INTO KHKArtikel (Mandant, Artikelnummer) VALUES (1, 'A-100'), (1, 'B-200')");
            Exec("INSERT INTO KHKArtikelVarianten (Mandant, Artikelnummer, AuspraegungID) VALUES (1, 'A-100', 0), (1, 'B-200', 0)");
            Exec("INSERT INTO netEtikettenArtikelProfilArtikel (Artikelnummer, Mandant, ProfilID) VALUES ('A-100', 1, 7)");
            Exec("INSERT INTO netEtikettenArtikelProfilKategorie (ProfilID, Kategorie, Etikett, Mengenberechnung) VALUES (7, 'ArtikelVerpackung', 'Palette', '2')");
            Label(2, "ArtikelVerpackung", "Palette", "Palettendrucker", "SELECT Artikelnummer FROM KHKArtikel WHERE Mandant=@Mandant");

            var positionen = new vmPositionen();
            positionen.Init(Mandant, LabelType.Artikel);
            // An unknown BelID gives false and leaves the list empty, and positions can still be
            // added by hand.
            Assert.False(positionen.LoadBeleg(999));
            Assert.Equal(0, positionen.PositionenCount());
            // A-100's profile 7 has only a packaging category whose formula is the constant 2, so
            // two palette labels print.
            positionen.AddPosition("A-100", 0, false, true);
            positionen.AddPosition("B-200", 0); // no profile and no [Standardprofil]
            positionen.PrintLabels(false);

            Assert.Equal(2, Count(Printed("Palettendrucker"), "artikelnummer: A-100"));
        }
    }
}
