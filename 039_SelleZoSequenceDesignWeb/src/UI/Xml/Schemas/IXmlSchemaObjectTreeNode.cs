/*
 * Contract for a tree node that wraps an XmlSchemaObject inside an IXmlSchemaTreeView, with a
 * parent link, edit and read-only state, and child management.
 */
using System;
using System.Web.UI.WebControls;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace SelleZo.Sequence.Design.Web.UI.Xml.Schemas
{
	public interface IXmlSchemaObjectTreeNode
	{
		XmlSchemaObject SchemaObject { get; }

		string Value { get; }

		string Text { get; }

		bool Edit { get; set; }

		XmlSchemaObjectTreeNodeEditMode EditMode { get; }

		IXmlSchemaObjectTreeNode Parent { get; }

		bool IsReadOnly { get; set; }

		bool IsReadOnlyRecursive { get; set; }

		IXmlSchemaTreeView Owner { get; }

		bool TryGetByValue(string value, out IXmlSchemaObjectTreeNode node);

		void Refresh();

		void Populate();

		void PopulateTo(TreeNodeCollection coll);

		/// <summary>
		/// The result is a flags value, so Delete and several add actions may be combined.
		/// </summary>
		XmlSchemaObjectTreeNodeAction GetSupportedActions();

		void AddChild(Type schemaObjectType, out IXmlSchemaObjectTreeNode treeNode);

		void RemoveChild(IXmlSchemaObjectTreeNode node);
	}
}
