/*
 * COM-visible named command parameter with a value and a Type; Set fills all three at once, value
 * and type optional.
 */
using System;

namespace zenlera.Etikettierung.Models.Interfaces
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public interface ICommandParameter
    {
        // Standard
        string Name { get; }
        Type Type { get; }
        object Value { get; set; }

        // Support Methoden
        void Set(string _Name, object _Value = null, Type _Type = null);
    }
}
