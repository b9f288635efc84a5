/*
 * Collects named, optionally typed values that LLLabel hands to AppCore.DBLayer.GetDataSet
 * together with a label's query. The list is COM-visible and adds Add overloads that build a
 * CommandParameter from a name and a value plus an explicit Type, a type name string or nothing.
 * Without a type, CommandParameter takes the value's runtime type.
 */
using System;
using System.Collections.Generic;
using zenlera.Etikettierung.Models.Interfaces;

namespace zenlera.Etikettierung.Models
{
	/// <summary>
	/// Liste von CommandParameter
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	[System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
	public class CommandParameterList : List<CommandParameter>, ICommandParameterList
	{
		/// <summary>
		/// Hides List.Add with new, so a call made through a List&lt;CommandParameter&gt; reference
		/// reaches the base method directly; both only append.
		/// </summary>
		public new void Add(CommandParameter _Param)
		{
			base.Add(_Param);
		}

		public void Add(string _Name, Type _Type, object _Value = null)
		{
			this.Add(new CommandParameter(_Name, _Value, _Type));
		}

		public void Add(string _Name, string _TypeString, object _Value=null)
		{
			// Type.GetType returns null for a name it cannot resolve instead of throwing, so the
			// check below turns that into an exception that names the string. For example,
			// "System.Int32" resolves to int.
			Type type = Type.GetType(_TypeString);
			if (type == null)
				throw new Exception("Ungültiger typeName '" + _TypeString + "'");
			this.Add(new CommandParameter(_Name, _Value, type));
		}

		/// <summary>
		/// With no Type given, CommandParameter.Set falls back to the value's runtime type, so a
		/// null value leaves Type null.
		/// </summary>
		public void Add(string _Name, object _Value = null)
		{
			this.Add(new CommandParameter(_Name, _Value));
		}

		public CommandParameter GetParam(int i)
		{
			return base[i];
		}

		/// <summary>
		/// A method that shadows the inherited Count property; on a CommandParameterList variable,
		/// Count means this method.
		/// </summary>
		public new int Count()
		{
			return base.Count;
		}
	}

	[System.Runtime.InteropServices.ComVisible(true)]
	[System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
	public class CommandParameter : ICommandParameter
	{
		public string Name { get; private set; }
		public Type Type { get; private set; }
		public object Value { get; set; }

		public CommandParameter()
		{ }

		public CommandParameter(string _Name, object _Value = null, Type _Type = null)
		{
			this.Set(_Name, _Value, _Type);
		}

		/// <summary>
		/// Type precedence: an explicit _Type wins, otherwise the value's runtime type is used
		/// (Set("Adresse", 5) gives Int32). If both are null, Type keeps whatever it held before.
		/// </summary>
		public void Set(string _Name, object _Value = null, Type _Type = null)
		{
			this.Name = _Name;
			this.Value = _Value;
			if (_Type != null)
				this.Type = _Type;
			else if (this.Value != null)
				this.Type = _Value.GetType();
		}
	}
}
