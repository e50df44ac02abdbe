using System;

namespace SelleZo.Sequence.Client.Models
{
	/// <summary>
	/// A property of a case as the case properties view edits it: its name (the key it is sent
	/// back under), the text shown for it, its type and its current value.
	/// </summary>
	public class CaseProperty
	{
		public CaseProperty()
		{
		}

		public CaseProperty(string name, string alias, Type type, object value)
		{
			Name = name;
			Alias = alias;
			Type = type;
			Value = value;
		}

		public string Name { get; set; }

		public string Alias { get; set; }

		public Type Type { get; set; }

		public object Value { get; set; }
	}
}
