using System;

namespace zenlera.Etikettierung.ViewModels
{
    /// <summary>
    /// Names the properties whose values follow from the marked one (see vmBase.SetCalcProperty).
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class DependentPropertiesAttribute : Attribute
    {
        public DependentPropertiesAttribute(params string[] _Properties)
        {
            Properties = _Properties;
        }

        public string[] Properties { get; }
    }
}
