/*
 * Accepts null, the empty string, or any string that int.TryParse can read. Everything else fails
 * with a German message. For example, "42" and "-7" pass, but "4.5" and "3000000000" fail.
 */
using System.Windows.Controls;
using System.Globalization;

namespace zenlera.Etikettierung.ValidationRules
{
    public class IntValidation : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (value == null)
                return ValidationResult.ValidResult;
            else
            {
                // Only strings are parsed, so a boxed int or any other non-string value fails.
                if (value is string str)
                {
                    if (string.IsNullOrEmpty(str))
                        return ValidationResult.ValidResult;
                    else if (int.TryParse(str, out _))
                        return ValidationResult.ValidResult;
                }
                return new ValidationResult(false, "Der angegebene Wert ist keine gültige Ganzzahl");
            }
        }
    }
}
