/*
 * Exposes label-type conversions to COM clients through IFunctions only. It maps an enum to its
 * name, a name to an enum, and an enum to its description, the last two through extension methods.
 */
using zenlera.Etikettierung.Core;
using System.Runtime.InteropServices;

namespace zenlera.Etikettierung.Tools
{
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class Functions : IFunctions
    {
        public Functions()
        {
        }

        public string GetLabelTypeString(LabelType _typ)
        {
            // With the "F" format, a value is written as its member name, or as comma-separated
            // names for a combination of flags.
            return _typ.ToString("F");
        }

        public LabelType GetLabelTypeEnum(string _typ)
        {
            return _typ.GetLabelTypeEnum();
        }

        public string GetLabelTypeDescription(LabelType _typ)
        {
            return _typ.GetLabelTypeDescription();
        }
    }
}
