// Stand-in for the host ERP SDK's macro framework (Sagede.OfficeLine.Shared.RealTimeData.MacroProcess,
// Sagede.Shared.RealTimeData.Common), written for this project: only the members that the add-in
// calls, plus Run, the one way for a host to call a macro.
using System;
using System.Collections.Generic;
using Sagede.OfficeLine.Engine;
using Sagede.Shared.RealTimeData.Common;

namespace Sagede.OfficeLine.Shared.RealTimeData.MacroProcess
{
    public abstract class MacroProcessBase
    {
        protected Mandant Mandant { get; private set; }
        protected abstract string Name { get; }

        protected abstract NamedParameters Execute(NamedParameters parameters, ref bool cancel, ref string cancelMessage);
        protected virtual void Prepare() { }

        /// <summary>How the host calls a macro: it gives back the parameters, cancel and the cancel message.</summary>
        public NamedParameters Run(Mandant _Mandant, NamedParameters _Parameters, out bool _Cancel, out string _CancelMessage)
        {
            Mandant = _Mandant;
            _Cancel = false;
            _CancelMessage = string.Empty;
            Prepare();
            return Execute(_Parameters, ref _Cancel, ref _CancelMessage);
        }
    }
}

namespace Sagede.Shared.RealTimeData.Common
{
    public class NamedParameter
    {
        public string Name { get; set; }
        public string Value { get; set; }

        public int? GetNullableInt32() => int.TryParse(Value, out int value) ? value : (int?)null;
    }

    /// <summary>The parameters of a macro call; names match without regard to case.</summary>
    public class NamedParameters : List<NamedParameter>
    {
        /// <summary>Null when there is no parameter of that name.</summary>
        public NamedParameter TryGetItem(string _Name) => Find(p => string.Equals(p.Name, _Name, StringComparison.OrdinalIgnoreCase));

        /// <summary>Adds the parameter, or replaces the value of the one of that name.</summary>
        public void SetParameter(string _Name, string _Value)
        {
            NamedParameter parameter = TryGetItem(_Name);
            if (parameter == null)
                Add(new NamedParameter { Name = _Name, Value = _Value });
            else
                parameter.Value = _Value;
        }
    }
}
