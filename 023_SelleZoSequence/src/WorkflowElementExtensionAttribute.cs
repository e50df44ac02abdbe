using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence
{
	/// <summary>
	/// Identifies a class as a <see cref="WorkflowElementExtension&lt;T&gt;" />.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class WorkflowElementExtensionAttribute
		: Attribute
	{
		readonly string guid;
		string name;
		string displayName;
		string description;
		Type builderType;

		/// <summary>
		/// Initializes a new instance of the <see cref="WorkflowElementExtensionAttribute"/> class.
		/// </summary>
		/// <param name="guid">The workflow element extension unique identifier.</param>
		public WorkflowElementExtensionAttribute(string guid)
		{
			// The id is required because the accessor name for the extension's stored data is
			// built from it.
			Guard.ArgumentNotNullOrEmpty("guid", guid);
			this.guid = guid;
		}

		/// <summary>
		/// Gets the unique identifier of the <i>WorkflowElementExtension</i>.
		/// </summary>
		public string Guid
		{
			get
			{
				return this.guid;
			}
		}

		/// <summary>
		/// Gets or sets the name of the workflow element extension.
		/// </summary>
		public string Name
		{
			get
			{
				return this.name;
			}
			set
			{
				this.name = value;
			}
		}

		/// <summary>
		/// Gets or sets the display name of the workflow element extension.
		/// </summary>
		public string DisplayName
		{
			get
			{
				return this.displayName;
			}
			set
			{
				this.displayName = value;
			}
		}

		/// <summary>
		/// Gets or sets the description of the workflow element extension.
		/// </summary>
		public string Description
		{
			get
			{
				return this.description;
			}
			set
			{
				this.description = value;
			}
		}

		/// <summary>
		/// Gets or sets the type that creates instances of the <see cref="IWorkflowElementExtension"/> enclosing type.
		/// </summary>
		public Type BuilderType
		{
			// When set, this type creates the extension instances in place of the enclosing type.
			get
			{
				return this.builderType;
			}
			set
			{
				this.builderType = value;
			}
		}
	}
}
