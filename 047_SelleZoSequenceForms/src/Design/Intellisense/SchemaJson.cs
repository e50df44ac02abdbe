/*
 * Plain data objects returned by the autocomplete service: one TagInfo per tag, holding its
 * AttributeInfo and ChildrenInfo lists.
 */
namespace SelleZo.Sequence.Forms.Design.Intellisense
{
	using System;
	using System.Collections.Generic;
	using System.Web.Script.Serialization;

	public class TagInfo
	{
		public string Name { get; set; }

		public string Description { get; set; }

		public List<AttributeInfo> Attributes { get; set; }

		public List<ChildrenInfo> Children { get; set; }

		/// <summary>
		/// Holds an assembly-qualified type name for controls, and the tag name or shortcut for
		/// HTML tags and snippets.
		/// </summary>
		public string Type { get; set; }

		public string Kind { get; set; }

		public bool MixedContent { get; set; }

		public bool IsTag { get; set; }

		public bool IsHtml { get; set; }

		public bool IsSnippet { get; set; }
	}

	public class AttributeInfo
	{
		public string Name { get; set; }

		public string Type { get; set; }

		public string Kind { get; set; }

		public string[] Values { get; set; }
	}

	public class ChildrenInfo
	{
		public string Name { get; set; }

		public string Type { get; set; }
	}
}
