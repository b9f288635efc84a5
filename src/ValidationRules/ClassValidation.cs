/*
 * A WPF validation rule that checks a bound value against the database, according to the class set
 * in its OLClass property. Empty input passes only when Nullable is true. For "Artikel", the text
 * must match an Artikelnummer in KHKArtikel. Any other class name fails with an internal error
 * message. OLClass is a DependencyObject, so ClassName and Nullable can be set or bound from XAML.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Globalization;
using zenlera.Etikettierung.Core;
using dbLayer = zenlera.Etikettierung.Core.DatabaseLayer;
using coreApp = zenlera.Etikettierung.Core;

namespace zenlera.Etikettierung.ValidationRules
{
    public class ClassValidation : ValidationRule
    {
        /// <summary>
        /// This must be set before Validate runs, because Validate reads ClassName and Nullable
        /// from it.
        /// </summary>
        public OLClass OLClass { get; set; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // Nullable is a bool?, so both null and false go on to the class check. A blank string
            // only counts as empty here.
            if (OLClass.Nullable == true && (value == null || String.IsNullOrWhiteSpace(value.ToString())))
                return ValidationResult.ValidResult;
            else
            {
                switch (OLClass.ClassName)
                {
                    case "Artikel":
                        // value is null when Nullable is not true and the input is empty; it is
                        // then looked up as "" and not found.
                        string strArtikelnummer = value?.ToString() ?? "";
                        string dbArtikelnummer = coreApp.DbLookup.GetString("Artikelnummer", "KHKArtikel", "Artikelnummer = " + strArtikelnummer.ToSQL());
                        // A lookup that returns nothing, or only whitespace, is treated as not
                        // found.
                        if (string.IsNullOrWhiteSpace(dbArtikelnummer))
                            return new ValidationResult(false, "Artikel nicht gefunden");

                        value = dbArtikelnummer;
                        break;

                    default:
                        // An unset ClassName is null, and it also ends up in this branch.
                        return new ValidationResult(false, "Interner Fehler: Klasse " + OLClass.ClassName + " nicht gefunden");
                }

                return ValidationResult.ValidResult;
            }
        }
    }

    public class OLClass : DependencyObject
    {
        public string ClassName
        {
            get { return (string)GetValue(ClassNameProperty); }
            set { SetValue(ClassNameProperty, value); }
        }

        public bool? Nullable
        {
            get { return (bool?)GetValue(NullableProperty); }
            set { SetValue(NullableProperty, value); }
        }

        /// <summary>
        /// Both properties default to null, so a new OLClass has no class name and is treated as
        /// not nullable.
        /// </summary>
        public static readonly DependencyProperty ClassNameProperty = DependencyProperty.Register("ClassName", typeof(string), typeof(OLClass), new FrameworkPropertyMetadata(null));
        public static readonly DependencyProperty NullableProperty = DependencyProperty.Register("Nullable", typeof(bool?), typeof(OLClass), new FrameworkPropertyMetadata(null));
    }
}
