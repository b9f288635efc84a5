// The host's part, and no more: opens the Mandant (the host SDK stand-in, database from the setting
// ETIKETTIERUNG_DB) and runs one add-in entry the way the host ERP does.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Sagede.OfficeLine.Engine;
using Sagede.OfficeLine.Shared.RealTimeData.MacroProcess;
using Sagede.Shared.RealTimeData.Common;

namespace Host
{
    public static class Program
    {
        private const string Usage = @"Host.exe setup                                  create the host's and the add-in's tables (empties the database)
Host.exe app <Class> <Function> [Name=Value ...]  run an AppLibraryExecute class; names beginning with _ are MacroTempVars
Host.exe macro <Area.Class> [Name=Value ...]      run a macro, e.g. General.MacroTools, with its NamedParameters
Options: MANDANT (default 1) and BENUTZER (default the user name) as settings.";

        /// <summary>
        /// The add-in assembly, reached through a type it contains. Create looks up every class it
        /// runs in this assembly.
        /// </summary>
        private static readonly Assembly AddIn = typeof(zenlera.Etikettierung.Core.AppCore).Assembly;

        public static int Main(string[] args)
        {
            // "setup" needs no further argument, "macro" needs a name and "app" needs a class and
            // a function. For example "app Foo" prints the usage and exits with 2. An unknown
            // command with two or more arguments reaches the default branch.
            if (args.Length == 0 || (args[0] != "setup" && args.Length < 2) || (args[0] == "app" && args.Length < 3))
            {
                Console.WriteLine(Usage);
                return 2;
            }
            // MANDANT is read with short.Parse, so a value that is not a number throws a
            // FormatException before any command runs.
            var mandant = new WpfHostMandant(short.Parse(Environment.GetEnvironmentVariable("MANDANT") ?? "1"),
                Environment.GetEnvironmentVariable("BENUTZER") ?? Environment.UserName);
            switch (args[0])
            {
                case "setup":
                    Setup(mandant);
                    Console.WriteLine("Database prepared.");
                    return 0;
                case "app":
                    // Everything after class and function is a Name=Value pair. The same fields
                    // are printed afterwards, now holding what the class wrote back.
                    var fields = Pairs(args.Skip(3));
                    Console.WriteLine("Execute returned: \"" + RunAppLibrary(mandant, args[1], args[2], fields) + "\"");
                    foreach (var field in fields)
                        Console.WriteLine(field.Key + "=" + field.Value);
                    return 0;
                case "macro":
                    var parameters = RunMacro(mandant, args[1], MacroParameters(args.Skip(2)), out bool cancel, out string cancelMessage);
                    Console.WriteLine("cancel: " + cancel + Environment.NewLine + "cancelMessage: " + cancelMessage);
                    foreach (NamedParameter p in parameters)
                        Console.WriteLine(p.Name + "=" + p.Value);
                    return 0;
                default:
                    Console.WriteLine(Usage);
                    return 2;
            }
        }

        /// <summary>Empties the database, then runs the host's table script and the add-in's.</summary>
        public static void Setup(Mandant _Mandant)
        {
            // Drops the whole public schema with all its tables and data. The scripts then
            // recreate the tables from scratch.
            _Mandant.CreateCommand("DROP SCHEMA IF EXISTS public CASCADE; CREATE SCHEMA public").ExecuteNonQuery();
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            // The scripts are read from the executable's folder, the host's before the add-in's. A
            // missing file throws before the remaining script runs.
            foreach (string script in new[] { "Host.sql", "Etikettierung.sql" })
                _Mandant.CreateCommand(File.ReadAllText(Path.Combine(folder, script))).ExecuteNonQuery();
        }

        /// <summary>Runs the class of that name under RealTimeData.AppLibraryExecute; Data fields beginning with _ go to MacroTempVars.
        /// Afterwards _Fields holds what the class wrote back to both, as the host shows it on the screen.</summary>
        public static string RunAppLibrary(Mandant _Mandant, string _Class, string _Function, DataFields _Fields)
        {
            var data = new DataFields();
            var tempVars = new DataFields();
            foreach (var field in _Fields)
                (field.Key.StartsWith("_") ? tempVars : data)[field.Key] = field.Value;
            var instance = (AppLibraryExecuteBase)Create("RealTimeData.AppLibraryExecute." + _Class);
            string result = instance.Run(_Mandant, _Function, data, tempVars);
            // tempVars are copied after data. For a key present in both, the value from tempVars
            // is what _Fields keeps.
            foreach (var field in data.Concat(tempVars))
                _Fields[field.Key] = field.Value;
            return result;
        }

        /// <summary>Runs the macro of that name under RealTimeData.Macros, e.g. General.MacroTools.</summary>
        public static NamedParameters RunMacro(Mandant _Mandant, string _Macro, NamedParameters _Parameters, out bool _Cancel, out string _CancelMessage)
        {
            // The cast throws an InvalidCastException when the class does not derive from
            // MacroProcessBase.
            return ((MacroProcessBase)Create("RealTimeData.Macros." + _Macro)).Run(_Mandant, _Parameters, out _Cancel, out _CancelMessage);
        }

        /// <summary>A macro's NamedParameters from Name=Value pairs.</summary>
        public static NamedParameters MacroParameters(System.Collections.Generic.IEnumerable<string> _Pairs)
        {
            var parameters = new NamedParameters();
            parameters.AddRange(Pairs(_Pairs).Select(p => new NamedParameter { Name = p.Key, Value = p.Value?.ToString() }));
            return parameters;
        }

        private static object Create(string _Name)
        {
            // "General.MacroTools" becomes
            // "zenlera.Etikettierung.RealTimeData.Macros.General.MacroTools". With throwOnError
            // set, an unknown name throws instead of returning null.
            Type type = AddIn.GetType("zenlera.Etikettierung." + _Name, true);
            // Passing true lets the class have a non-public parameterless constructor.
            return Activator.CreateInstance(type, true);
        }

        private static DataFields Pairs(System.Collections.Generic.IEnumerable<string> _Args)
        {
            var fields = new DataFields();
            foreach (string arg in _Args)
            {
                int eq = arg.IndexOf('=');
                // Splits at the first '=', so "A=b=c" gives the key A with the value "b=c". An
                // argument without '=' gives -1 here, and Substring(0, -1) throws an
                // ArgumentOutOfRangeException.
                fields[arg.Substring(0, eq)] = arg.Substring(eq + 1);
            }
            return fields;
        }
    }
}
