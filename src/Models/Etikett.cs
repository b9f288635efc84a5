/*
 * A named label exposed to COM whose equality and hashing depend only on Name, so equal names
 * match under ==, Equals and hashed collections.
 */
using zenlera.Etikettierung.Models.Interfaces;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace zenlera.Etikettierung.Models
{
  [ClassInterface(ClassInterfaceType.None)]
  [ComVisible(true)]
  public class Etikett : IEtikett
  {
    public string Name { get; set; }

    public Etikett()
    {

    }

    public Etikett(string _Name)
    {
      Name = _Name;
    }

    public static bool operator ==(Etikett _Etikett1, Etikett _Etikett2)
    {
      // object.Equals gives true for two nulls and false for one, and otherwise calls the Equals
      // override.
      return object.Equals(_Etikett1, _Etikett2);
    }
    
    public static bool operator !=(Etikett _Etikett1, Etikett _Etikett2)
    {
      return !object.Equals(_Etikett1, _Etikett2);
    }

    public override bool Equals(object obj)
    {
      Etikett _Etikett = obj as Etikett;

      // The object cast keeps this null check from recursing into the overloaded ==.
      if ((object)_Etikett != null && this.Name == _Etikett.Name)
        return true;
      else
        return false;

    }

    public override int GetHashCode()
    {
      return 539060726 + EqualityComparer<string>.Default.GetHashCode(Name);
    }
  }
}
