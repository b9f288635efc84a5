/*
 * Prints the labels of a document by handing its ID, capture type and document code to
 * AppCore.DBLayer.PrintBelegEtiketten under this macro's Mandant. Missing or zero inputs are not
 * treated as an error: the macro then does nothing and does not cancel.
 */
using System;
using Sagede.Shared.RealTimeData.Common;
using Sagede.OfficeLine.Shared.RealTimeData.MacroProcess;
using zenlera.Etikettierung.Core;

namespace zenlera.Etikettierung.RealTimeData.Macros.Belegerfassung
{
    public class BelegPrintEtikettAuto : MacroProcessBase
    {
        #region Properties 

        protected override string Name => this.GetType().Name;

        #endregion

        #region Methods

        protected override NamedParameters Execute(NamedParameters parameters, ref bool cancel, ref string cancelMessage)
        {
            try
            {
                int? belid = parameters.TryGetItem("_BelID")?.GetNullableInt32();
                int? erfassungsart = parameters.TryGetItem("_Erfassungsart")?.GetNullableInt32();
                string belegkennzeichen = parameters.TryGetItem("_Belegkennzeichen")?.Value;

                // GetValueOrDefault makes a missing parameter count as 0, so an absent _BelID and
                // a _BelID of 0 both take this silent exit.
                if (belid.GetValueOrDefault() == 0 || erfassungsart.GetValueOrDefault() == 0 || string.IsNullOrWhiteSpace(belegkennzeichen))
                {
                    cancel = false;
                    cancelMessage = string.Empty;
                    return parameters;
                }

                // AppCore.Mandant is a static member, so it is pointed at this macro's Mandant
                // before the DBLayer call runs.
                AppCore.Mandant = this.Mandant;
                // The cast to short is unchecked by default, so an Erfassungsart above 32767
                // wraps; for example, 40000 becomes -25536.
                AppCore.DBLayer.PrintBelegEtiketten(belid.Value, (short)erfassungsart.Value, belegkennzeichen);

                cancel = false;
                cancelMessage = string.Empty;
                return parameters;
            }
            catch (MessageException _ERR)
            {
                cancel = true;
                cancelMessage = _ERR.Message;
                return parameters;    
            }
            catch(Exception _ERR)
            {
                cancel = true;
                cancelMessage = _ERR.ToString();
                return parameters;
            }
        }

        protected override void Prepare()
        {
            
        }
        #endregion
    }
}
