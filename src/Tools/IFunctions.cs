/*
 * COM-visible conversions for LabelType: to a description, to a string, and from a string back to
 * the enum.
 */
using zenlera.Etikettierung.Core;

namespace zenlera.Etikettierung.Tools
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public interface IFunctions
    {
        string GetLabelTypeDescription(LabelType _typ);
        LabelType GetLabelTypeEnum(string _typ);
        string GetLabelTypeString(LabelType _typ);
    }
}
