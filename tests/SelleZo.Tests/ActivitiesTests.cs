/*
 * Tests of the built-in activities. xUnit builds a new instance for each test, so every test gets
 * its own started engine and empty workflow, and the engine is disposed after the test. Add and
 * Connect build a graph in that workflow, and Validate runs an element's validator with the engine
 * as provider, returning the error texts in their order. One test makes the activity factory from
 * a type-id map like the ActivityTypes rows. Another runs a workflow on a running engine, and the
 * rest check designer behaviour.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using SelleZo.Sequence;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Forms;
using SelleZo.Sequence.Runtime;
using Xunit;

namespace SelleZo.Tests
{
	public class ActivitiesTests : IDisposable
	{
		private readonly WorkflowEngine engine = new WorkflowEngine();
		/// <summary>
		/// Only gathers the tests' activities, links and forms; Validate and the form-removal test
		/// read from it.
		/// </summary>
		private readonly Workflow workflow = new Workflow();

		public ActivitiesTests()
		{
			engine.Start();
		}

		public void Dispose()
		{
			engine.Dispose();
		}

		private T Add<T>(string name) where T : Activity, new()
		{
			var activity = new T { Name = name };
			workflow.Activities.Add(activity);
			return activity;
		}

		private Link Connect(Activity source, Activity target)
		{
			// The link refers to the activities only by id, so both ends should already be in the
			// workflow through Add.
			var link = new Link { SourceActivityId = source.Id, TargetActivityId = target.Id };
			workflow.Links.Add(link);
			return link;
		}

		/// <summary>
		/// Validates the element the way the designers do: its validator, with the engine as provider.
		/// </summary>
		private List<string> Validate(WorkflowElement element)
		{
			var context = new ValidationContext(engine);
			Validator.GetValidator(element, engine).Validate(context);
			// The texts keep the validator's order, which matters to the tests that compare whole
			// lists with Assert.Equal.
			return context.Errors.Cast<ValidationError>().Select(e => e.ErrorText).ToList();
		}

		[Fact]
		public void FactoryCreatesEveryBuiltInActivityFromItsTypeId()
		{
			// The definition service registers activity types as the ActivityTypes rows do: type id -> type name.
			var types = typeof(EmptyActivity).Assembly.GetTypes().Where(t => typeof(Activity).IsAssignableFrom(t) && !t.IsAbstract).ToList();
			// Keys each non-abstract activity type by its metadata Guid. A type without the
			// attribute fails on the null cast, and two types sharing a Guid make ToDictionary
			// throw.
			var rows = types.ToDictionary(
				t => new Guid(((ActivityMetadataAttribute)Attribute.GetCustomAttribute(t, typeof(ActivityMetadataAttribute))).Guid),
				t => t.FullName + ", SelleZo.Sequence.Activities");
			// The factory's constructor is non-public, so it is reached by reflection with the map
			// as its only argument.
			var factory = (WorkflowFactory)Activator.CreateInstance(typeof(WorkflowFactory), BindingFlags.NonPublic | BindingFlags.Instance,
				null, new object[] { (IDictionary<Guid, string>)rows }, null);

			Assert.Equal(types.Count, factory.GetActivityTypes().Count);
			foreach (var row in rows)
			{
				// A round trip: the created activity's type name plus the same assembly suffix
				// must give back the row's value.
				Assert.Equal(row.Value, factory.CreateActivity(row.Key).GetType().FullName + ", SelleZo.Sequence.Activities");
			}
		}

		[Fact]
		public void SwitchWithAConditionForEachLinkIsValid()
		{
			var start = Add<StartEventActivity>("Start");
			var split = Add<SwitchActivity>("Switch");
			Connect(start, split);
			var toA = Connect(split, Add<EmptyActivity>("A"));
			var toB = Connect(split, Add<EmptyActivity>("B"));
			// Each outgoing link gets exactly one condition. The incoming link from Start needs
			// none.
			split.Conditions.Add(new SplitActivityCondition(SqExpression.Object("true"), new LinkReference(toA.Id)));
			split.Conditions.Add(new SplitActivityCondition(SqExpression.Object("false"), new LinkReference(toB.Id)));

			Assert.Empty(Validate(split));
		}

		[Fact]
		public void SplitReportsMissingAndUncoveredConditions()
		{
			var split = Add<SplitOrActivity>("Split");
			var toA = Connect(split, Add<EmptyActivity>("A"));
			Connect(split, Add<EmptyActivity>("B"));

			// With no conditions, the "at least one" message is the only error. It is not also
			// reported that A and B are uncovered.
			Assert.Equal(new[] { "At least one condition has to be defined." }, Validate(split));

			split.Conditions.Add(new SplitActivityCondition(SqExpression.Object("true"), new LinkReference(toA.Id)));
			// Covering only A leaves B without a condition, and that is now the sole error.
			Assert.Equal(new[] { "A target has no associated condition expression. Each target activity must be associated with a condition." }, Validate(split));
		}

		[Fact]
		public void IfElseWithAThirdOutgoingLinkIsInvalid()
		{
			var ifElse = Add<IfElseActivity>("If");
			ifElse.Condition = SqExpression.Object("true");
			ifElse.IfTrueLink = new LinkReference(Connect(ifElse, Add<EmptyActivity>("Yes")).Id);
			ifElse.ElseLink = new LinkReference(Connect(ifElse, Add<EmptyActivity>("No")).Id);
			Assert.Empty(Validate(ifElse));

			// A third outgoing link, beyond the true and false links, makes the if-else invalid.
			Connect(ifElse, Add<EmptyActivity>("Other"));
			Assert.Equal(new[] { "Not more than one expression can be connected to a true or false predecessor." }, Validate(ifElse));
		}

		[Fact]
		public void IfElseWithOnlyATimerRuleAndNoMatchedLinkWaitsForItsTimedRetry()
		{
			TestEngines.WithEngine(runtime => EngineServicesTests.Run(runtime, typeof(IfElseActivity)), running =>
			{
				using (EngineServicesTests.SignIn())
				{
					// A rule that is not met yet, to be checked again in five hours; only the true branch is linked.
					var rules = new BusinessRuleExpression();
					// The rule's body is false, so it is not met, and its timer asks for another
					// check after 5 hours.
					rules.BusinessRules.Add(new BusinessRule { Name = "Later", Expression = new StandardTimerExpression { Body = "false", Interval = 5, TimeUnits = TimerExpressionUnits.Hours } });
					var check = new IfElseActivity { Name = "Check", Condition = rules };
					Workflow flow = TestWorkflows.Flow("Timed check", check);
					// Single assumes TestWorkflows.Flow left exactly one link leaving the check,
					// and that link becomes the true branch.
					check.IfTrueLink = new LinkReference(flow.Links.Single(l => l.SourceActivityId == check.Id).Id);
					running.GetServiceWithCheck<IWorkflowDesignService>().AddWorkflow(flow);

					WorkflowInstance instance = running.GetServiceWithCheck<IWorkflowExecutionService>().StartWorkflow(flow.Id);

					// The if-else instance is expected to reach Executed even though its rule is
					// false and no else link exists.
					Assert.Equal(ActivityInstanceStatus.Executed, instance.ActivityInstances.Single(a => a.Activity is IfElseActivity).Status);
				}
			});
		}

		[Fact]
		public void DataDeleteNeedsTargetQueryAndLongerTransactionTimeout()
		{
			var delete = Add<DataDeleteActivity>("Delete");
			// Two seconds sits on the boundary: the rule asks for more than 2, so this value is
			// refused.
			delete.TransactionTimeout = 2;

			var errors = Validate(delete);

			Assert.Contains("Transaction timeout must be greater than 2 seconds when 'Enable Transactions' option is enabled", errors);
			Assert.Contains("Property 'TargetQuery' has empty value.", errors);
			// These are the only two errors; no other property of a new delete activity is
			// reported.
			Assert.Equal(2, errors.Count);
		}

		[Fact]
		public void WebServiceOutputNeedsAListenerAsInputActivity()
		{
			var output = Add<WebServiceOutputActivity>("Out");
			Assert.Equal(new[] { "Input activity is not configured. Please set InputActivity property." }, Validate(output));

			// Referencing an activity that is not a web service listener changes the error from
			// missing to unsupported type.
			output.InputActivity = new ActivityReference(Add<EmptyActivity>("NotAListener").Id);
			Assert.Equal(new[] { "Value referenced by InputActivity property on activity 'Out' is of unsupported type. Override WebServiceOutputActivity to provide it's own implementation of InputTime.CreateOutput method." }, Validate(output));
		}

		[Fact]
		public void RemovingAFormActivityDropsItsUnsharedFormAndTabs()
		{
			var form = new Form();
			workflow.Forms.Add(form);
			var first = Add<FormActivity>("First");
			first.FormRef = new FormReference(form.Id);
			var second = Add<FormActivity>("Second");
			second.Tabs.Add(new ActivityReference(first.Id));

			// Removal cascades: the form used only by First leaves Forms, and Second's tab
			// pointing to First is dropped.
			workflow.Activities.Remove(first);

			Assert.Empty(workflow.Forms);
			Assert.Empty(second.Tabs);
		}

		[Fact]
		public void NewMessageActivityFromTheDesignerGetsDefaultTexts()
		{
			// TypeDescriptor.CreateInstance creates the activity as the designer does, which fills
			// in the default message.
			var activity = (MessageActivity)TypeDescriptor.CreateInstance(null, typeof(MessageActivity), null, null);

			Assert.Equal("New task assignmnet", activity.Message.Subject.ToString());
			Assert.StartsWith("You have an assigned Task", activity.Message.Body.ToString());
		}

		[Fact]
		public void IfElseImageOfAnotherActivityIsRefusedNamingTheArgumentAndType()
		{
			var attribute = new IfElseActivityImageAttribute("condition.png", "timer.png");

			// Passing an activity that is not an if-else must throw, with a message naming the
			// 'activity' argument and the expected type.
			var error = Assert.Throws<ArgumentException>(() => attribute.GetImage(Add<EmptyActivity>("Plain")));

			Assert.Contains("'activity'", error.Message);
			Assert.Contains(typeof(IfElseActivity).FullName, error.Message);
		}
	}
}
