/*
 * References a workflow variable by name as an assignable expression. The variable definition is
 * looked up lazily from the owning workflow and cached until the name changes. An assignment
 * writes into the running workflow instance's variables, and saving them waits until the assign
 * context is disposed.
 */
using System;
using System.Linq.Expressions;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Expressions
{	
	[Serializable]
	public sealed class WorkflowVariableReferenceExpression : ReferenceExpression
	{
		WorkflowVariable variable;

		public WorkflowVariableReferenceExpression()
		{
		}

		/// <summary>
		/// Stored under the key "Name"; setting it clears the cached variable so the next read
		/// looks it up again.
		/// </summary>
		public string VariableName
		{
			get { return Get<string>("Name"); }
			set
			{
				Set<string>("Name", value);
				this.variable = null;
			}
		}

		[NonPersistable]
		public WorkflowVariable Variable
		{
			get
			{
				// Double-checked lock on SyncRoot; when the name is empty or no workflow is found
				// the field stays null, and the lookup is tried again on every read.
				if (this.variable == null)
				{
					lock (SyncRoot)
					{
						if (this.variable == null)
						{
							var variableName = this.VariableName;
							if (!String.IsNullOrEmpty(variableName))
							{
								var workflow = WfUtil.GetWorkflow(this);
								if (workflow != null)
								{
									this.variable = workflow.Variables[variableName];
								}
							}
						}
					}
				}

				return this.variable;
			}
		}

		[NonPersistable]
		public override Type Type
		{
			get
			{
				var variable = Variable;
				return variable != null ? variable.Type : null;
			}
		}

		public override string ToString()
		{
			return VariableName;
		}

		/// <summary>
		/// Each assignment subscribes the handler, which unsubscribes itself and saves the
		/// variables when the context is disposed.
		/// </summary>
		protected internal override void SetValue(AssignContext context, object value)
		{
			context.ToParameter.WorkflowInstance.Owner.Variables[VariableName] = value;
			context.Disposing += OnContextDisposing;
		}

		private void OnContextDisposing(object sender, EventArgs e)
		{
			// For these casts to succeed, the sender must be an AssignContext and the owner's
			// Variables must be a WorkflowVariableDictionary.
			var context = (AssignContext)sender;
			context.Disposing -= OnContextDisposing;

			((WorkflowVariableDictionary)context.ToParameter.WorkflowInstance.Owner.Variables).Save();
		}
	}
}
