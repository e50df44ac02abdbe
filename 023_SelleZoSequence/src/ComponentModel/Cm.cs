/*
 * Holds, as string constants, assembly-qualified names of designer, editor, debugger and
 * expression-tree types that the strings place in the Design, Debugger and Client.Extensions
 * assemblies. Being const, they can be passed as attribute arguments, which must be compile-time
 * constants; OperationalActivity passes OperationalActivityDebuggingTypeDescriptionProvider to its
 * DebuggingTypeDescriptionProvider attribute. The compiler does not check the text, so renaming,
 * moving or re-namespacing a named type, or changing its assembly's identity, still compiles here
 * and shows up only when the name is resolved at run time.
 */
using System;

namespace SelleZo.Sequence.ComponentModel
{
	/// <summary>
	/// Every value but ControllerFactoryBuilder has the form "Namespace.Type, AssemblyName,
	/// Version=…, Culture=…, PublicKeyToken=…"; for a strong-named assembly, all of those assembly
	/// parts must match the deployed assembly for the name to bind.
	/// </summary>
	internal static class Cm
	{
		/// <summary>
		/// Unlike the debugging providers after it, which live in the Debugger assembly under
		/// Diagnostics.ComponentModel, this design-time provider lives in the Design assembly under
		/// ComponentModel.
		/// </summary>
		internal const string ActivityTypeDescriptionProvider = "SelleZo.Sequence.ComponentModel.ActivityTypeDescriptionProvider, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
		/// <summary>
		/// The debugging providers cover activities, workflows, operational activities, links and
		/// container diagram elements; each is a separate type, so each string can change
		/// independently.
		/// </summary>
		internal const string ActivityDebuggingTypeDescriptionProvider = "SelleZo.Sequence.Diagnostics.ComponentModel.ActivityDebuggingTypeDescriptionProvider, SelleZo.Sequence.Debugger, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
		internal const string WorkflowDebuggingTypeDescriptionProvider = "SelleZo.Sequence.Diagnostics.ComponentModel.WorkflowDebuggingTypeDescriptionProvider, SelleZo.Sequence.Debugger, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
		/// <summary>
		/// OperationalActivity names this constant in its DebuggingTypeDescriptionProvider
		/// attribute, so editing the string changes the type that attribute names on
		/// OperationalActivity.
		/// </summary>
		internal const string OperationalActivityDebuggingTypeDescriptionProvider = "SelleZo.Sequence.Diagnostics.ComponentModel.OperationalActivityDebuggingTypeDescriptionProvider, SelleZo.Sequence.Debugger, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
		internal const string LinkDebuggingTypeDescriptionProvider = "SelleZo.Sequence.Diagnostics.ComponentModel.LinkDebuggingTypeDescriptionProvider, SelleZo.Sequence.Debugger, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
		/// <summary>
		/// General designers such as this one sit directly in Design.Web; the goto and
		/// error-handler designers sit in per-activity namespaces below it.
		/// </summary>
		internal const string ActivityDesigner = "SelleZo.Sequence.Design.Web.ActivityDesigner, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
		internal const string ContainerWorkflowDiagramElementDebuggingTypeDescriptionProvider = "SelleZo.Sequence.Diagnostics.ComponentModel.ContainerWorkflowDiagramElementDebuggingTypeDescriptionProvider, SelleZo.Sequence.Debugger, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
		/// <summary>
		/// Workflow spaces, workflows and activities each have a root designer and a web designer,
		/// in three pairs starting here.
		/// </summary>
		internal const string WorkflowSpaceWebRootDesigner = "SelleZo.Sequence.Design.Web.WorkflowSpaceWebRootDesigner, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
		internal const string WorkflowSpaceWebDesigner = "SelleZo.Sequence.Design.Web.WorkflowSpaceWebDesigner, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
		internal const string WorkflowWebRootDesigner = "SelleZo.Sequence.Design.Web.WorkflowWebRootDesigner, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
		internal const string WorkflowWebDesigner = "SelleZo.Sequence.Design.Web.WorkflowWebDesigner, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
		internal const string ActivityWebRootDesigner = "SelleZo.Sequence.Design.Web.ActivityWebRootDesigner, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
		internal const string ActivityWebDesigner = "SelleZo.Sequence.Design.Web.ActivityWebDesigner, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
		/// <summary>
		/// Type editors, all in Design.Web.UI.Editors; more of them follow the expression-tree
		/// designers further down.
		/// </summary>
		internal const string MultilineStringWebUITypeEditor = "SelleZo.Sequence.Design.Web.UI.Editors.MultilineStringWebUITypeEditor, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
		internal const string CompensatableActivityWebUITypeEditor = "SelleZo.Sequence.Design.Web.UI.Editors.CompensatableActivityWebUITypeEditor, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
		internal const string AuthenticationTypeWebUITypeEditor = "SelleZo.Sequence.Design.Web.UI.Editors.AuthenticationTypeWebUITypeEditor, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
		internal const string CredentialWebUITypeEditor = "SelleZo.Sequence.Design.Web.UI.Editors.CredentialWebUITypeEditor, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
		internal const string WorkflowPropertyWebUITypeEditor = "SelleZo.Sequence.Design.Web.UI.Editors.WorkflowPropertyWebUITypeEditor, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
		/// <summary>
		/// Culture, UI culture and is-localizable each have their own globalization editor type.
		/// </summary>
		internal const string WorkflowGlobalizationCultureWebUITypeEditor = "SelleZo.Sequence.Design.Web.UI.Editors.WorkflowGlobalizationCultureWebUITypeEditor, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
		internal const string WorkflowGlobalizationUICultureWebUITypeEditor = "SelleZo.Sequence.Design.Web.UI.Editors.WorkflowGlobalizationUICultureWebUITypeEditor, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
		internal const string WorkflowGlobalizationIsLocalizableWebUITypeEditor = "SelleZo.Sequence.Design.Web.UI.Editors.WorkflowGlobalizationIsLocalizableWebUITypeEditor, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
		/// <summary>
		/// Here the constant's name and the named type differ: RuntimeExpressionTreeDesigner holds
		/// IExpressionTreeDesigner, so search for the type by the string's text.
		/// </summary>
		internal const string RuntimeExpressionTreeDesigner = "SelleZo.Sequence.Design.Expressions.IExpressionTreeDesigner, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
		/// <summary>
		/// The expression-tree designers from here through
		/// WorkflowElementExtensionExpressionTreeDesigner all live in Design.Expressions, one per
		/// source of expression data: workflow and activity views, data-bound and dynamic-method
		/// activities, error handlers, table and form data views, tasks, variables, statistics and
		/// element extensions.
		/// </summary>
		internal const string WorlflowViewExpressionTreeDesigner = "SelleZo.Sequence.Design.Expressions.WorlflowViewExpressionTreeDesigner, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
		internal const string ActivityViewExpressionTreeDesigner = "SelleZo.Sequence.Design.Expressions.ActivityViewExpressionTreeDesigner, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
		internal const string DataBoundActivityExpressionTreeDesigner = "SelleZo.Sequence.Design.Expressions.DataBoundActivityExpressionTreeDesigner, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
		internal const string DynamicMethodActivityExpressionTreeDesigner = "SelleZo.Sequence.Design.Expressions.DynamicMethodActivityExpressionTreeDesigner, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
		internal const string ErrorHandlerActivityExpressionTreeDesigner = "SelleZo.Sequence.Design.Expressions.ErrorHandlerActivityExpressionTreeDesigner, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
		internal const string DbTableDataViewExpressionTreeDesigner = "SelleZo.Sequence.Design.Expressions.DbTableDataViewExpressionTreeDesigner, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
		internal const string FormDataViewExpressionTreeDesigner = "SelleZo.Sequence.Design.Expressions.FormDataViewExpressionTreeDesigner, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
		internal const string TaskViewExpressionTreeDesigner = "SelleZo.Sequence.Design.Expressions.TaskViewExpressionTreeDesigner, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
		internal const string WorkflowVariablesExpressionTreeDesigner = "SelleZo.Sequence.Design.Expressions.WorkflowVariablesExpressionTreeDesigner, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
		internal const string WorkflowStatisticsExpressionTreeDesigner = "SelleZo.Sequence.Design.Expressions.WorkflowStatisticsExpressionTreeDesigner, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
		internal const string WorkflowElementExtensionExpressionTreeDesigner = "SelleZo.Sequence.Design.Expressions.WorkflowElementExtensionExpressionTreeDesigner, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
		/// <summary>
		/// Goto and error-handler designers use namespaces under Design.Web.UI.Activities, one per
		/// activity, rather than Design.Web itself.
		/// </summary>
		internal const string GotoActivityDesigner = "SelleZo.Sequence.Design.Web.UI.Activities.Goto.GotoActivityDesigner, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
		internal const string RollbackMessageWebUITypeEditor = "SelleZo.Sequence.Design.Web.UI.Editors.RollbackMessageWebUITypeEditor, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
		/// <summary>
		/// The error-handler activity has both a designer and a root designer, the latter in the
		/// same ErrorHandler namespace.
		/// </summary>
		internal const string ErrorHandlerActivityDesigner = "SelleZo.Sequence.Design.Web.UI.Activities.ErrorHandler.ErrorHandlerActivityDesigner, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
		internal const string ErrorHandlerActivityWebRootDesigner = "SelleZo.Sequence.Design.Web.UI.Activities.ErrorHandler.ErrorHandlerActivityWebRootDesigner, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
		/// <summary>
		/// Editors for colors, display fields, icons and workflow stages, again in
		/// Design.Web.UI.Editors.
		/// </summary>
		internal const string ColorWebUITypeEditor = "SelleZo.Sequence.Design.Web.UI.Editors.ColorWebUITypeEditor, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
		internal const string DisplayFieldWebUITypeEditor = "SelleZo.Sequence.Design.Web.UI.Editors.DisplayFieldWebUITypeEditor, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
		internal const string IconWebUITypeEditor = "SelleZo.Sequence.Design.Web.UI.Editors.IconWebUITypeEditor, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
		internal const string WorkflowStagesWebUITypeEditor = "SelleZo.Sequence.Design.Web.UI.Editors.WorkflowStagesWebUITypeEditor, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
		/// <summary>
		/// Solution-level designer and root designer, in Design.Web beside the workflow and
		/// activity designers.
		/// </summary>
		internal const string SolutionDesigner = "SelleZo.Sequence.Design.Web.SolutionDesigner, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
		internal const string SolutionRootDesigner = "SelleZo.Sequence.Design.Web.SolutionRootDesigner, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
		/// <summary>
		/// The only value here with no assembly, version, culture or key: a bare full type name,
		/// which Type.GetType looks up only in the calling assembly and the core library.
		/// </summary>
		internal const string ControllerFactoryBuilder = "SelleZo.Sequence.Client.Controllers.IControllerFactoryBuilder";
		/// <summary>
		/// Same namespace as ControllerFactoryBuilder, but with an assembly part naming
		/// Client.Extensions, the only constant here outside the Design and Debugger assemblies.
		/// </summary>
		internal const string SolutionControllerFactoryBuilder = "SelleZo.Sequence.Client.Controllers.HotOperationSolutionControllerFactoryBuilder, SelleZo.Sequence.Client.Extensions, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
		/// <summary>
		/// Editor for multiline workflow expressions, in Design.Web.UI.Editors with the other
		/// editors.
		/// </summary>
		internal const string MultilineWorkflowExpressionWebUITypeEditor = "SelleZo.Sequence.Design.Web.UI.Editors.MultilineWorkflowExpressionWebUITypeEditor, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
		/// <summary>
		/// Though named as a tree designer, it sits in Design.Web.UI.Messaging rather than in
		/// Design.Expressions with the expression-tree designers.
		/// </summary>
		internal const string MessageTemplateExpressionPropertiesTreeDesigner = "SelleZo.Sequence.Design.Web.UI.Messaging.MessageTemplateExpressionPropertiesTreeDesigner, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
	}
}
