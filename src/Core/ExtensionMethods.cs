/*
 * Helpers used throughout the add-in. The LabelType helpers turn a member into the name stored in
 * the database and back, and into a German display text. The conversion helpers turn loose values,
 * such as database cells or typed text, into numbers without throwing. Prepare splits a parameter
 * list into text placeholders and real command parameters. For every defined member, GetString
 * gives the name that GetLabelTypeEnum reads back, and every other text reads back as UNKNOWN.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Sagede.OfficeLine.Data;
using zenlera.Etikettierung.Models;

namespace zenlera.Etikettierung.Core
{
    public static class ExtensionMethods
    {
        /// <summary>
        /// Display texts for GetLabelTypeDescription. A member missing from this table is shown by
        /// its plain name instead.
        /// </summary>
        private static readonly Dictionary<LabelType, string> labelTypeDescriptions = new Dictionary<LabelType, string>
        {
            { LabelType.Adresse, "Adresse" },
            { LabelType.Artikel, "Stammdatenprofil" },
            { LabelType.ArtikelVKPreis, "Stammdatenprofil VK-Preis aktualisieren" },
            { LabelType.ArtikelKunde, "Stammdatenprofil Kunde - einmalige Preise u.ä." },
            { LabelType.ArtikelVerkauf, "Stammdatenprofil Verkaufsdaten: EAN, UK, usw." },
            { LabelType.ArtikelVerpackung, "Stammdatenprofil Verpackungsdaten: EAN, UK, usw." },
            { LabelType.EKBeleg, "Einkaufsbeleg" },
            { LabelType.EKPosition, "Einkaufsposition" },
            { LabelType.EKPositionVerkauf, "Einkaufsposition (Verkauf)" },
            { LabelType.EKPositionVerpackung, "Einkaufsposition (Verpackung)" },
            { LabelType.Inventur, "Inventur" },
            { LabelType.Kunde, "Kunde" },
            { LabelType.Lager, "Lager" },
            { LabelType.Lieferant, "Lieferant" },
            { LabelType.netFA, "zenleRa-Produktionsauftrag" },
            { LabelType.netFAVerkauf, "zenleRa-Produktionsauftrag (Verkauf)" },
            { LabelType.netFAVerpackung, "zenleRa-Produktionsauftrag (Verpackung)" },
            { LabelType.netFAPos, "zenleRa-Produktionsauftragsposition" },
            { LabelType.netFAPosVerkauf, "zenleRa-Produktionsauftragsposition (Verkauf)" },
            { LabelType.netFAPosVerpackung, "zenleRa-Produktionsauftragsposition (Verpackung)" },
            { LabelType.SageFA, "OfficeLine-Produktionsauftrag" },
            { LabelType.SageFAVerkauf, "OfficeLine-Produktionsauftrag (Verkauf)" },
            { LabelType.SageFAVerpackung, "OfficeLine-Produktionsauftrag (Verpackung)" },
            { LabelType.SageFAPos, "OfficeLine-Produktionsauftragsposition" },
            { LabelType.SageFARueckmeldung, "OfficeLine-Etikett durch Rückmeldung fertige Gleichteile" },
            { LabelType.VKBeleg, "Verkaufsbeleg" },
            { LabelType.VKPackstueck, "Packstück" },
            { LabelType.VKPosition, "Verkaufsposition" },
            { LabelType.VKPositionVerkauf, "Verkaufsposition (Verkauf)" },
            { LabelType.VKPositionVerpackung, "Verkaufsposition (Verpackung)" },
            { LabelType.VKPositionStueckliste, "Positionsetikett von Stuecklistenartikel nachtraeglich" },
            { LabelType.VKVorgang, "Verkaufsvorgang" },
            { LabelType.UNKNOWN, "Unbekannt" }
        };

        #region LabelType
        /// <summary>
        /// The member's name, as it is stored in the database.
        /// </summary>
        public static string GetString(this LabelType _Typ)
        {
            // Enum.GetName gives null for a value with no member, for example an int cast to
            // LabelType.
            return Enum.GetName(typeof(LabelType), _Typ);
        }

        /// <summary>
        /// The member of that exact name; UNKNOWN for null, blank or any other text.
        /// </summary>
        public static LabelType GetLabelTypeEnum(this string _Typ)
        {
            // Enum.IsDefined with a string matches names only, and case-sensitively. So "adresse"
            // or "3" give UNKNOWN while "Adresse" parses. The check also keeps Enum.Parse from
            // throwing on such text.
            if (string.IsNullOrWhiteSpace(_Typ) || !Enum.IsDefined(typeof(LabelType), _Typ))
                return LabelType.UNKNOWN;
            return (LabelType)Enum.Parse(typeof(LabelType), _Typ);
        }

        public static string GetLabelTypeDescription(this LabelType _Typ)
        {
            // Falls back to the member's name when the table has no entry for it.
            return labelTypeDescriptions.TryGetValue(_Typ, out string description) ? description : _Typ.GetString();
        }
        #endregion

        #region Conversion
        /// <summary>
        /// For example "C:\Temp" with "\" gives "C:\Temp\", and "C:\Temp\" stays as it is. A null
        /// _Value throws a NullReferenceException.
        /// </summary>
        public static string EnsureEndsWith(this string _Value, string _End)
        {
            return _Value.EndsWith(_End) ? _Value : _Value + _End;
        }

        /// <summary>
        /// The whole-number part of the value; null for null, DBNull, blank or no number.
        /// </summary>
        public static int? ToInt(this object _Value)
        {
            decimal? value = _Value.ToDecimal();
            // Truncation goes toward zero, so 2.9 gives 2 and -2.9 gives -2. A decimal outside the
            // int range throws an OverflowException on the cast.
            return value.HasValue ? (int?)decimal.Truncate(value.Value) : null;
        }

        /// <summary>
        /// Null for null, DBNull, blank or no number; text is read in the invariant culture.
        /// </summary>
        public static decimal? ToDecimal(this object _Value)
        {
            if (_Value == null || _Value is DBNull)
                return null;
            // Numbers, bools and other IConvertible values that are not text go through Convert;
            // true gives 1. Values Convert can't handle, such as a DateTime or a double NaN, throw
            // inside and come back as null.
            if (!(_Value is string) && _Value is IConvertible)
            {
                try { return Convert.ToDecimal(_Value, CultureInfo.InvariantCulture); }
                catch (Exception) { return null; }
            }
            // Text and any other object go through their ToString. In the invariant culture the
            // point is the decimal separator and a comma is a group separator, so "12.5" gives
            // 12.5 but "12,5" gives 125. Blank text gives null.
            return decimal.TryParse(_Value.ToString(), NumberStyles.Number, CultureInfo.InvariantCulture, out decimal result) ? result : (decimal?)null;
        }
        #endregion

        #region Command
        /// <summary>
        /// Sets the query as the command's text. A parameter named $NAME$ replaces that
        /// placeholder in the text with its value; every other one is appended as a parameter.
        /// </summary>
        public static void Prepare(this IGenericCommand _Command, string _Query, CommandParameterList _Params)
        {
            if (_Params != null)
            {
                foreach (CommandParameter param in _Params)
                {
                    // A parameter named $TABLE$ with the value Artikel replaces every "$TABLE$" in
                    // the query with "Artikel". A null value removes the placeholder from the
                    // text. A name of "$" alone is too short and goes in as a normal parameter.
                    if (param.Name.Length > 1 && param.Name.StartsWith("$") && param.Name.EndsWith("$"))
                        _Query = _Query.Replace(param.Name, param.Value?.ToString());
                    else
                        _Command.AppendInParameter(param.Name, param.Type, param.Value);
                }
            }
            // The text is set only after the loop, so it carries all the substitutions. With null
            // _Params the query is set unchanged and no parameters are added.
            _Command.CommandText = _Query;
        }
        #endregion
    }
}
