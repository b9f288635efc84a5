// Stand-in for the host ERP SDK's engine (Sagede.OfficeLine.Engine and the COM wrapper in
// Sagede.OfficeLine.Interop90), written for this project: only the members that the add-in calls,
// plus Run, the one way for a host to call an AppLibraryExecute class.
using System;
using System.Collections.Generic;
using Sagede.OfficeLine.Data;

namespace Sagede.OfficeLine.Engine
{
    /// <summary>
    /// A client of the ERP. Its database is named by the setting ETIKETTIERUNG_DB (an Npgsql
    /// connection string); without it, the local PostgreSQL.
    /// </summary>
    public class Mandant
    {
        public const string DefaultConnection = "Host=127.0.0.1;Username=postgres;Password=postgres;Database=etikettierung";

        public Mandant(short _Id, string _Benutzer)
        {
            Id = _Id;
            Benutzer = new Benutzer { Name = _Benutzer };
            MainDevice = new GenericDevice(Environment.GetEnvironmentVariable("ETIKETTIERUNG_DB") ?? DefaultConnection);
        }

        public short Id { get; }
        public Benutzer Benutzer { get; }
        public IGenericDevice MainDevice { get; }
        public WawiMethods WawiMethods { get; } = new WawiMethods();

        public IGenericCommand CreateCommand() => MainDevice.GenericConnection.CreateCommand();
        public IGenericCommand CreateCommand(string _CommandText) => MainDevice.GenericConnection.CreateCommand(_CommandText);
        public IGenericCommand CreateCommand(string _CommandText, bool _Prepare) => CreateCommand(_CommandText);

        public void BeginTransaction() => MainDevice.GenericConnection.BeginTransaction();
        public void CommitTransaction() => MainDevice.GenericConnection.CommitTransaction();
        public void RollbackTransaction() => MainDevice.GenericConnection.RollbackTransaction();
    }

    /// <summary>The Mandant that the host hands to add-in code.</summary>
    public class WpfHostMandant : Mandant
    {
        public WpfHostMandant(short _Id, string _Benutzer) : base(_Id, _Benutzer) { }
    }

    public class Benutzer
    {
        public string Name { get; set; }
    }

    public class WawiMethods
    {
        /// <summary>The document number as the host shows it: "year-number".</summary>
        public string FormatBelegnummer(ref short _Jahr, ref int _Nummer) => _Jahr + "-" + _Nummer;
    }

    /// <summary>A screen's fields or its macro variables; an absent name reads as null.</summary>
    public class DataFields : Dictionary<string, object>
    {
        public new object this[string _Name]
        {
            get => TryGetValue(_Name, out object value) ? value : null;
            set => base[_Name] = value;
        }
    }

    /// <summary>A class that the host runs by name from a screen, with the screen's data.</summary>
    public abstract class AppLibraryExecuteBase
    {
        public string FunctionName { get; private set; }
        public DataFields Data { get; private set; }
        public DataFields MacroTempVars { get; private set; }
        public Mandant Mandant { get; private set; }

        protected abstract string Execute();

        /// <summary>How the host calls the class: it returns what Execute returned.</summary>
        public string Run(Mandant _Mandant, string _FunctionName, DataFields _Data, DataFields _MacroTempVars)
        {
            Mandant = _Mandant;
            FunctionName = _FunctionName;
            Data = _Data;
            MacroTempVars = _MacroTempVars;
            return Execute();
        }
    }
}

namespace Sagede.OfficeLine.Interop90
{
    /// <summary>The COM wrapper of a Mandant that the host's scripts hold.</summary>
    public class Mandant
    {
        public Mandant(Engine.Mandant _Mandant)
        {
            GetRealObject = _Mandant;
        }

        public Engine.Mandant GetRealObject { get; }
    }
}
