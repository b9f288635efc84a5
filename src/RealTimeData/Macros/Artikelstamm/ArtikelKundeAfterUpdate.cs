/*
 * Runs after an update and, when _Field is "Kunde", copies two user fields of the matching account
 * record (the logo path and the sales position label) into the output parameters _KundePfadLogo
 * and _KundeVKPosEtikett. The lookup is limited to the current Mandant. No error escapes Execute;
 * each one sets cancel to true. A MessageException passes on only its message, while any other
 * exception passes on its full ToString text, including the stack trace.
 */
using System;
using System.Text;
using zenlera.Etikettierung.Core;
using Sagede.OfficeLine.Data;
using Sagede.OfficeLine.Shared.RealTimeData.MacroProcess;
using Sagede.Shared.RealTimeData.Common;

namespace zenlera.Etikettierung.RealTimeData.Macros.Artikelstamm
{
    public class ArtikelKundeAfterUpdate : MacroProcessBase
    {
        #region Properties 

        protected override string Name => "ArtikelKundeAfterUpdate";

        #endregion

        #region Methods

        protected override NamedParameters Execute(NamedParameters parameters, ref bool cancel, ref string cancelMessage)
        {
            try
            {
                IGenericCommand cmd = this.Mandant.CreateCommand();
                string field = parameters.TryGetItem("_Field")?.Value;

                if (string.IsNullOrWhiteSpace(field))
                    throw new ArgumentNullException("_Field");

                // Only "Kunde" is handled. Any other _Field value ends in NotImplementedException,
                // which the general catch reports as a cancel.
                switch (field)
                {
                    case "Kunde":
                        string kontoKorrentKto = parameters.TryGetItem("Kunde")?.Value;
                        
                        // Both output parameters must already be in the incoming set. They are
                        // checked before the account number, so a missing _KundePfadLogo is
                        // reported even when Kunde is blank as well.
                        NamedParameter pathLogo = parameters.TryGetItem("_KundePfadLogo") ?? throw new ArgumentNullException("_KundePfadLogo");
                        NamedParameter kundeVKPosEtikett = parameters.TryGetItem("_KundeVKPosEtikett") ?? throw new ArgumentNullException("_KundeVKPosEtikett");
                        
                        if(string.IsNullOrWhiteSpace(kontoKorrentKto))
                            throw new ArgumentNullException("Kunde");

                        cmd.CommandText = "SELECT USER_PfadLogo, USER_VKPosEtikett FROM KHKKontokorrent WHERE Kto=@Kto AND Mandant=@Mandant";
                        cmd.AppendInParameter("Kto", typeof(string), kontoKorrentKto);
                        cmd.AppendInParameter("Mandant", typeof(short), base.Mandant.Id);

                        using(IGenericReader rd = cmd.ExecuteReader(GenericReaderBehaviour.SingleResult))
                        {
                            // Only the first row is read. If no account matches, both outputs keep
                            // whatever values the caller passed in.
                            if(rd.Read())
                            {
                                pathLogo.Value = rd.GetString("USER_PfadLogo");
                                kundeVKPosEtikett.Value = rd.GetString("USER_VKPosEtikett");
                            }
                        }
                        break;

                    default:
                        throw new NotImplementedException();
                }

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

        /// <summary>
        /// Nothing is prepared here; all work happens in Execute.
        /// </summary>
        protected override void Prepare()
        {
            
        }
        #endregion
    }
}
