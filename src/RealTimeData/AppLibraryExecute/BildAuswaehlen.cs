/*
 * Opens a file dialog preset to the current field value, and writes the chosen image path back
 * into that field and, if defined, into the _PfadLogo macro variable.
 */
using System.Windows.Forms;
using Sagede.OfficeLine.Engine;

namespace zenlera.Etikettierung.RealTimeData.AppLibraryExecute
{
    public class BildAuswaehlen : AppLibraryExecuteBase
    {
        protected override string Execute()
        {
            string pfad = null;
            string functionName = this.FunctionName;
            // A missing field value leaves pfad null, so the dialog opens without a preset file
            // name.
            if (this.Data[functionName] != null)
                pfad = this.Data[functionName].ToString();

            using (var dlg = new OpenFileDialog())
            {
                dlg.FileName = pfad;
                dlg.Filter = "Bilddateien (*.bmp;*.jpg;*.jpeg;*.png)|*.bmp;*.jpg;*.jpeg;*.png";

                // Cancelling leaves field and variables unchanged.
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    // (1) Gewählten Pfad in den MacroTempVars ablegen, falls die Variable vorhanden ist:
                    if (MacroTempVars?.ContainsKey("_PfadLogo") == true)
                        MacroTempVars["_PfadLogo"] = dlg.FileName;

                    // (2) Feldwert zurückschreiben:
                    this.Data[functionName] = dlg.FileName;
                }
            }

            // Returns an empty string whether or not a file was chosen.
            return "";
        }
    }



}
