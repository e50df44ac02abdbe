/*
 * Tests for the built-in command service an engine loads from its services section, and for how
 * its commands are found by service name and signature or by full name. They also check the
 * argument checks of several commands and the designer metadata of the built-in command activity.
 * Invoke calls a command through reflection the way its definition names it. It unwraps
 * TargetInvocationException so the tests can assert on the command's own exception.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using SelleZo.Sequence.BuiltInCommands;
using SelleZo.Sequence.BuiltInCommands.Activities;
using SelleZo.Sequence.BuiltInCommands.Commands;
using SelleZo.Sequence.Runtime;
using Xunit;

namespace SelleZo.Tests
{
	public class BuiltInCommandsTests
	{
		/// <summary>
		/// Runs an engine whose "services" section lists the built-in command service, as a host's
		/// configuration does.
		/// </summary>
		static IWorkflowEngine RunWithBuiltInCommandService(WorkflowRuntime runtime)
		{
			// Only the shared services section declaration is added, since the command service
			// needs no persistence here.
			return TestEngines.Run(runtime, TestEngines.ServicesSection, "<sequence.engine>"
				+ "<services><add type=\"SelleZo.Sequence.BuiltInCommands.BuiltInCommandService, SelleZo.Sequence.BuiltInCommands\" /></services>"
				+ "</sequence.engine>");
		}

		/// <summary>
		/// Calls a command the way a built-in command activity names it: service type name and
		/// method signature of its definition.
		/// </summary>
		static object Invoke(BuiltInCommandDefinition definition, params object[] inputs)
		{
			Type type = Type.GetType(definition.ServiceName, true);
			// The signature is compared with MethodInfo.ToString(), such as "Void
			// RedirectProcess(Int64)", and Single throws if no method or several methods match.
			MethodInfo method = type.GetMethods().Single(m => m.ToString() == definition.Signature);
			try
			{
				// Static methods are invoked without a target, and instance methods on a new
				// instance made by the parameterless constructor.
				return method.Invoke(method.IsStatic ? null : Activator.CreateInstance(type), inputs);
			}
			catch (TargetInvocationException ex)
			{
				// Rethrows the command's own exception so Assert.Throws sees its type and
				// parameter name.
				throw ex.InnerException;
			}
		}

		[Fact]
		public void EngineServiceListsTheCommandsWithTheirLocalizedMetadata()
		{
			TestEngines.WithEngine(RunWithBuiltInCommandService, engine =>
			{
				var service = engine.GetServiceWithCheck<IBuiltInCommandService>();

				Assert.Contains("Process Operations", service.Categories);
				var commands = service.GetCommandsDefinitionsByCategory("Process Operations").ToList();
				// The display names are listed in alphabetical order, so index 2 is "Redirect
				// Process".
				Assert.Equal(new[] { "Change Process Owner", "Change Process Stage", "Redirect Process", "Replace Leaver", "Set Variable" },
					commands.Select(c => c.DisplayName));

				var redirect = commands[2];
				Assert.Equal(typeof(RedirectProcessCommand).AssemblyQualifiedName, redirect.ServiceName);
				Assert.Equal("Void RedirectProcess(Int64)", redirect.Signature);
				Assert.Equal("Redirects a workflow instance, when it can be redirected.", redirect.Description);
				// Both lookups return the same definition object that the category listing gave,
				// not a new copy.
				Assert.Same(redirect, service.FindBuitInCommand(redirect.ServiceName, redirect.Signature));
				Assert.Same(redirect, service.GetCommandDefinitionByFullName("SelleZo.Sequence.BuiltInCommands.Commands.RedirectProcessCommand.RedirectProcess"));
				// The signature must match exactly, so asking for an Int32 overload finds nothing
				// and returns null.
				Assert.Null(service.FindBuitInCommand(redirect.ServiceName, "Void RedirectProcess(Int32)"));
			});
		}

		[Fact]
		public void CommandCalledThroughItsDefinitionRejectsANonPositiveInstanceId()
		{
			TestEngines.WithEngine(RunWithBuiltInCommandService, engine =>
			{
				var definition = engine.GetService<IBuiltInCommandService>().GetCommandDefinitionByFullName(typeof(RedirectProcessCommand).FullName + ".RedirectProcess");

				// The id is passed as a long so the argument matches the Int64 parameter in the
				// signature.
				var ex = Assert.Throws<ArgumentOutOfRangeException>(() => Invoke(definition, -1L));
				Assert.Equal("workflowInstanceId", ex.ParamName);
				Assert.StartsWith("The target workflow instance id must be greater than zero.", ex.Message);
			});
		}

		[Fact]
		public void ChangeProcessOwnerRejectsZeroIds()
		{
			var command = new ChangeProcessOwnerCommand();

			// A zero second argument is reported as workflowInstanceId, and a zero first argument
			// as newOwnerId.
			Assert.Equal("workflowInstanceId", Assert.Throws<ArgumentException>(() => command.ChangeProcessOwner(5, 0)).ParamName);
			var ex = Assert.Throws<ArgumentException>(() => command.ChangeProcessOwner(0, 7));
			Assert.Equal("newOwnerId", ex.ParamName);
			Assert.StartsWith("The new owner id cannot be zero.", ex.Message);
		}

		[Fact]
		public void InstanceCommandsNeedAnExecutingActivity()
		{
			// A null assignment list is refused before the executing-activity check, while an
			// empty list passes that check and reaches it.
			Assert.Throws<ArgumentNullException>(() => new SetVariableCommand().SetVariable(1, true, null));

			var ex = Assert.Throws<InvalidOperationException>(() => new SetVariableCommand().SetVariable(1, true, new List<SetVariableCommand.WorkflowVariableAssignment>()));
			Assert.Equal("The 'Set Variable' built-in command can only run from an executing activity.", ex.Message);

			ex = Assert.Throws<InvalidOperationException>(() => new ReplaceLeaverCommand().ReplaceLeaver());
			Assert.Equal("The 'Replace Leaver' built-in command can only run from an executing activity.", ex.Message);
		}

		[Fact]
		public void ActivityShowsItsCommandInTheDesigner()
		{
			var activity = new BuiltInCommandActivity();
			// The activity's method names the provider through which its command is resolved.
			Assert.Equal("BuiltInCommandConsumerProvider", activity.Method.ProviderName);

			Assert.Equal("Built-in Command", TypeDescriptor.GetAttributes(activity).OfType<DisplayNameAttribute>().Single().DisplayName);
			Assert.Equal("Server-side", TypeDescriptor.GetAttributes(activity).OfType<CategoryAttribute>().Single().Category);
			PropertyDescriptor method = TypeDescriptor.GetProperties(activity)["Method"];
			Assert.True(method.IsBrowsable);
			Assert.Equal("Command", method.DisplayName);
			// Only the prefix up to the comma is compared, because the assembly part of the
			// editor's type name follows it.
			Assert.StartsWith("SelleZo.Sequence.Design.Web.UI.Editors.BuiltInCommandActivityCommandWebUITypeEditor,", method.Attributes.OfType<EditorAttribute>().Single().EditorTypeName);
		}
	}
}
