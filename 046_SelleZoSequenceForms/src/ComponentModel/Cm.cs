/*
 * Holds assembly-qualified type names as string constants and defines an attribute that records
 * such a name for a form element class. A type named by string can be resolved later by whoever
 * reads it, without this assembly referencing the assembly that defines it.
 * FormElementDesignerProviderAttribute stores either the string it is given or the name it reads
 * from a Type, so both forms reach TypeName in the same shape.
 */
using System;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Runtime.Internal.Interception;

namespace SelleZo.Sequence.Forms.ComponentModel {
	/// <summary>
	/// Each constant has the form "Namespace.Type, Assembly, Version, Culture, PublicKeyToken".
	/// Name-based type resolution needs every part to match the target assembly exactly.
	/// </summary>
	internal class Cm {

		internal const String FormActivityDesigner = "SelleZo.Sequence.Design.Web.UI.Forms.Activities.FormActivityDesigner, SelleZo.Sequence.Extensions.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
		internal const String FormActivityWebDesigner = "SelleZo.Sequence.Design.Web.UI.Forms.Activities.FormActivityWebDesigner, SelleZo.Sequence.Extensions.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
		/// <summary>
		/// The same text is written out literally in the Designer attribute on AspFormViewTemplate,
		/// so editing this constant does not change that attribute.
		/// </summary>
		internal const String AspFormViewTemplateDesigner = "SelleZo.Sequence.UXStudio.Views.AspUrl.AspUrlFormViewTemplateDesigner, SelleZo.Sequence.UXStudio, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
		/// <summary>
		/// Also written out literally in the Designer attribute on AspMarkupFormViewTemplate; the
		/// two copies must be kept equal by hand.
		/// </summary>
		internal const String AspMarkupFormViewTemplateDesigner = "SelleZo.Sequence.UXStudio.Views.AspMarkup.AspMarkupFormViewTemplateDesigner, SelleZo.Sequence.UXStudio, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
		internal const String TaskActivityInstancingWebUITypeEditor = "SelleZo.Sequence.Design.Web.UI.Editors.TaskActivityInstancingWebUITypeEditor, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
		internal const String ActivityEntityDataModelWebUITypeEditor = "SelleZo.Sequence.Design.Web.UI.Editors.ActivityEntityDataModelWebUITypeEditor, SelleZo.Sequence.Extensions.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
		internal const String ActivityFormTemplateWebUITypeEditor = "SelleZo.Sequence.Design.Web.UI.Editors.ActivityFormTemplateWebUITypeEditor, SelleZo.Sequence.Extensions.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
		internal const String FormActivityTabsWebUITypeEditor = "SelleZo.Sequence.Design.Web.UI.Editors.FormActivityTabsWebUITypeEditor, SelleZo.Sequence.Extensions.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
		internal const String TaskActivityDebuggingTypeDescriptionProvider = "SelleZo.Sequence.Diagnostics.ComponentModel.TaskActivityDebuggingTypeDescriptionProvider, SelleZo.Sequence.Debugger, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
		internal const String FormActivityDebuggingTypeDescriptionProvider = "SelleZo.Sequence.Diagnostics.ComponentModel.FormActivityDebuggingTypeDescriptionProvider, SelleZo.Sequence.Debugger, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";

		internal const String RuntimeExpressionTreeDesigner = "SelleZo.Sequence.Design.Expressions.IExpressionTreeDesigner, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
		internal const String TaskActivityExpressionTreeDesigner = "SelleZo.Sequence.Design.Expressions.TaskActivityExpressionTreeDesigner, SelleZo.Sequence.Extensions.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
		internal const String TaskViewExpressionTreeDesigner = "SelleZo.Sequence.Design.Expressions.TaskViewExpressionTreeDesigner, SelleZo.Sequence.Extensions.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";

		/// <summary>
		/// Also written out literally in the ValidationProvider attribute on
		/// AspMarkupFormViewTemplate.
		/// </summary>
		internal const String AspMarkupFormViewTemplateValidator = "SelleZo.Sequence.ComponentModel.AspMarkupFormViewValidationProvider, SelleZo.Sequence.Forms.Validation, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
		/// <summary>
		/// Also written out literally in the Editor attribute on
		/// FormViewTemplate.CompatibilityLevel.
		/// </summary>
		internal const String FormViewTemplateCompatibilityLevelWebUITypeEditor = "SelleZo.Sequence.Design.Web.UI.Editors.FormViewTemplateCompatibilityLevelWebUITypeEditor, SelleZo.Sequence.Extensions.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
	}

	/// <summary>
	/// Attribute is used for decorating form objects model element with special informations
	/// that helps to indentify runtime type of element desginer class.
	/// </summary>
	[AttributeUsage( AttributeTargets.Class, Inherited = true)]
	public sealed class FormElementDesignerProviderAttribute : Attribute {
		/// <summary>
		/// Set only by the constructors and never changed afterwards. It is null if the string
		/// constructor receives null.
		/// </summary>
		private String typeName;

		public FormElementDesignerProviderAttribute( String typeName ) {
			this.typeName = typeName;
		}

		/// <summary>
		/// Stores the same assembly-qualified form that the Cm constants use. A null type throws
		/// NullReferenceException here.
		/// </summary>
		public FormElementDesignerProviderAttribute( Type type ) {
			typeName = type.AssemblyQualifiedName;
		}

		public String TypeName {
			get { return typeName; }
		}
	}
}
