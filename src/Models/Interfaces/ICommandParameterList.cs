/*
 * COM-visible list of command parameters, added as ready objects or built from a name with a Type,
 * a type string or neither, plus an optional value.
 */
using System;

namespace zenlera.Etikettierung.Models.Interfaces
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public interface ICommandParameterList
    {
        void Add(CommandParameter _Param);
        void Add(string _Name, Type _Type, object _Value = null);
        void Add(string _Name, string _TypeString, object _Value = null);
        void Add(string _Name, object _Value = null);

        int Count();
        /// <summary>
        /// GetParam reads by position; with Count it is how callers walk the list, as the interface
        /// offers no enumerator.
        /// </summary>
        CommandParameter GetParam(int i);
    }
}
