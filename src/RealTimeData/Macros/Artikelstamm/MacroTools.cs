/*
 * Runs a real-time data macro function chosen by the "_Function" parameter, case-insensitively;
 * "NEW_GUID" stores a new GUID string in "_GUID". Any other function throws, and the catch blocks
 * turn every exception into a cancel with a message while still returning the same parameters.
 */
using zenlera.Etikettierung.Core;
using Sagede.OfficeLine.Shared.RealTimeData.MacroProcess;
using Sagede.Shared.RealTimeData.Common;
using System;

namespace zenlera.Etikettierung.RealTimeData.Macros.Artikelstamm
{
  public class MacroTools : MacroProcessBase
  {
    protected override String Name => this.GetType().Name;

    protected override NamedParameters Execute(NamedParameters parameters, ref Boolean cancel, ref String cancelMessage)
    {
      try
      {
        // A missing parameter or value gives null here, which reaches the default branch.
        switch (parameters.TryGetItem("_Function")?.Value?.ToUpperInvariant())
        {
          case "NEW_GUID":
            parameters.SetParameter("_GUID", Guid.NewGuid().ToString());
            break;
          default:
            throw new NotImplementedException();
        }

        cancel = false;
        cancelMessage = String.Empty;

        return parameters;
      }
      catch (MessageException mx)
      {
        cancel = true;
        // A MessageException reports only its message, whereas other exceptions report their full
        // text with stack trace.
        cancelMessage = mx.Message;
        return parameters;
      }
      catch (Exception x)
      {
        cancel = true;
        cancelMessage = x.ToString();
        return parameters;
      }
    }

    protected override void Prepare()
    {
    }
  }
}
