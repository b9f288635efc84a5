/*
 * Base class for the xUnit test classes: xUnit builds a new instance for each test, so the
 * constructor runs before every test. It registers mandant 1, run by user "Tester", with the host
 * and the add-in, and points the ETIKETTIERUNG_SPOOL variable at a fresh folder under the temp
 * path. The helpers then run SQL with positional parameters, seed labels, run macros as the host
 * would, and read back what a printer spooled. The folder variable is process-wide and
 * AppCore.Mandant is shared, so the assembly attribute below turns off parallel test runs.
 */
using System;
using System.IO;
using Host;
using Sagede.OfficeLine.Data;
using Sagede.OfficeLine.Engine;
using Sagede.Shared.RealTimeData.Common;
using Xunit;
using zenlera.Etikettierung.Core;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace zenlera.Etikettierung.Tests
{
    /// <summary>Each test starts on empty tables (the host's and the add-in's) and an empty spool folder.</summary>
    public abstract class DbTest
    {
        /// <summary>
        /// Rows seeded with Mandant 1 belong to this mandant, and rows with Mandant 2 are decoys.
        /// "Tester" is the name the tests later expect in AngelegtVon and LetzteAenderungVon.
        /// </summary>
        protected readonly WpfHostMandant Mandant = new WpfHostMandant(1, "Tester");
        /// <summary>
        /// A new GUID per instance gives each test its own folder. It is not created here, and one
        /// test checks that it never appears when nothing prints.
        /// </summary>
        protected readonly string Spool = Path.Combine(Path.GetTempPath(), "etikettierung-tests", Guid.NewGuid().ToString("N"));

        protected DbTest()
        {
            Program.Setup(Mandant);
            AppCore.Mandant = Mandant;
            Environment.SetEnvironmentVariable("ETIKETTIERUNG_SPOOL", Spool);
        }

        protected void Exec(string _Sql, params object[] _Values)
        {
            IGenericCommand command = Mandant.CreateCommand(_Sql);
            for (int i = 0; i < _Values.Length; i++)
                command.AppendInParameter("p" + i, _Values[i]?.GetType(), _Values[i]);
            command.ExecuteNonQuery();
        }

        protected object Scalar(string _Sql)
        {
            // Returns the first column of the first row, or null if there is no row. COUNT(*)
            // comes back as a long, which is why the tests compare with 1L and 0L.
            using (IGenericReader reader = Mandant.CreateCommand(_Sql).ExecuteReader())
                return reader.Read() ? reader.GetValue(0) : null;
        }

        /// <summary>A label whose stored printer settings name the device, as the designer saves them.</summary>
        protected void Label(int _EtikettID, string _Kategorie, string _Name, string _Device, string _Query)
        {
            // The Drucker column holds UTF-16 bytes of "[ELP]" plus a DeviceName line. Printed
            // later looks for a spool file named after that device.
            Exec("INSERT INTO netEtikett (EtikettID, AddIn, Kategorie, EtikettName, Mandant, Datenquelle, Drucker) VALUES (@p0, 'zenlera.Etikettierung', @p1, @p2, 1, @p3, @p4)",
                _EtikettID, _Kategorie, _Name, _Query, System.Text.Encoding.Unicode.GetBytes("[ELP]\r\n\r\nDeviceName=\"" + _Device + "\"\r\n"));
        }

        /// <summary>Runs a macro as the host does, with Name=Value pairs as its parameters.</summary>
        protected NamedParameters Macro(string _Macro, out bool _Cancel, out string _CancelMessage, params string[] _Pairs)
        {
            return Program.RunMacro(Mandant, _Macro, Program.MacroParameters(_Pairs), out _Cancel, out _CancelMessage);
        }

        protected string Printed(string _Printer)
        {
            // The spool file is "<printer>.txt". It is null when that printer got nothing, and
            // Count counts null as 0.
            string file = Path.Combine(Spool, _Printer + ".txt");
            return File.Exists(file) ? File.ReadAllText(file) : null;
        }

        /// <summary>
        /// Counts by splitting. For example, "a x b x" split on "x" gives 3 parts, so the count is
        /// 2.
        /// </summary>
        protected int Count(string _Text, string _Part) => _Text == null ? 0 : _Text.Split(new[] { _Part }, StringSplitOptions.None).Length - 1;
    }
}
