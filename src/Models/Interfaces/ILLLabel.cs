/*
 * COM-visible contract for a label: Load selects it by add-in, category, name and quantity (one by
 * default), InitOL takes the OfficeLine Mandant, and DesignLabel and PrintLabel receive command
 * parameters and return a bool.
 */
using Sagede.OfficeLine.Interop90;

namespace zenlera.Etikettierung.Models.Interfaces
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public interface ILLLabel
    {
        string AddIn { get; }
        /// <summary>
        /// DefaultPrinter is read-only while Printer is settable, so the chosen printer can differ
        /// from the default.
        /// </summary>
        string DefaultPrinter { get; }
        string LabelName { get; set; }
        string Printer { get; set; }
        int Quantity { get; set; }
        string Query { get; set; }
        string Category { get; }

        bool DesignLabel(CommandParameterList _Params);

        void InitOL(Mandant _Mandant);
        void Load(string _AddIn, string _Category, string _LabelName, int _Quantity = 1);
        bool PrintLabel(CommandParameterList _Params, bool _Preview);
    }
}
