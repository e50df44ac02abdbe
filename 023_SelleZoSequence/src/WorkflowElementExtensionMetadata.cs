/*
 * Holds what is known about one extension type: the type, its attribute and its builder. It
 * derives names from these with fallbacks.
 */
using System;
using System.Xml.Serialization;

namespace SelleZo.Sequence
{
	sealed class WorkflowElementExtensionMetadata
	{
		WorkflowElementExtensionAttribute attr;
		Type type;
		string propertyAccessorName;
		IWorkflowElementExtensionBuilder builder;

		internal WorkflowElementExtensionMetadata(Type type, WorkflowElementExtensionAttribute attr, IWorkflowElementExtensionBuilder builder)
		{
			this.type = type;
			this.attr = attr;
			this.builder = builder;
		}

		internal Type Type
		{
			get { return this.type; }
		}

		internal string Guid
		{
			get { return this.attr.Guid; }
		}

		internal string Name
		{
			get
			{
				string result = this.attr.Name;

				// A null or empty attribute Name falls back to the type's full name.
				if (string.IsNullOrEmpty(result))
					return type.FullName;

				return result;
			}
		}

		internal string PropertyAccessorName
		{
			get
			{
				// Computed once and cached; CodeIdentifier.MakeValid turns "Extension_" plus the
				// attribute Guid into a valid identifier.
				if (this.propertyAccessorName == null)
					this.propertyAccessorName = CodeIdentifier.MakeValid("Extension_" + this.Guid);

				return this.propertyAccessorName;
			}
		}

		internal string DisplayName
		{
			get
			{
				string result = this.attr.DisplayName;

				// Falls back through Name, so the chain ends at the type's full name.
				if (string.IsNullOrEmpty(result))
					result = this.Name;

				return result;
			}
		}

		internal IWorkflowElementExtensionBuilder Builder
		{
			get { return this.builder; }
		}
	}
}
