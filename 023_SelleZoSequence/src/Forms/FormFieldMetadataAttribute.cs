/*
 * Attribute tagging a field class with a GUID string and a default name prefix, such as chk on
 * CheckBoxField.
 */
using System;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Forms
{
	/// <summary>
	/// Not inherited, so each derived field class needs its own attribute.
	/// </summary>
	[AttributeUsageAttribute(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
	public sealed class FormFieldMetadataAttribute : Attribute
	{
		private readonly string guid;
		private readonly string defaultNamePrefix;

		public FormFieldMetadataAttribute(string guid, string defaultNamePrefix)
		{
			Guard.ArgumentNotNullOrEmpty("guid", guid);
			Guard.ArgumentNotNullOrEmpty("defaultNamePrefix", defaultNamePrefix);

			this.guid = guid;
			this.defaultNamePrefix = defaultNamePrefix;
		}

		public string Guid
		{
			get { return this.guid; }
		}

		public string DefaultNamePrefix
		{
			get { return this.defaultNamePrefix; }
		}
	}
}
