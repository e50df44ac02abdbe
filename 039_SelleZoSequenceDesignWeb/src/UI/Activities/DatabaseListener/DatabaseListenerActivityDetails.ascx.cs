/*
 * Backs the details page of the database listener wizard. On the first render it copies the
 * activity's connection name, query, key field, key value, blocking flag and message switch into
 * the form, and SaveTo writes them back onto the activity. On every render it wires the
 * connection-string and key-value buttons to modal dialogs that fill their text boxes by ID, and
 * the message button to a window for the activity's message. The Initialized flag separates that
 * first load from postbacks, where the message button's disabled state follows the posted checkbox
 * instead.
 */
using System;
using System.Web.UI.WebControls;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Design.Web.UI.Expressions;
using SelleZo.Sequence.Design.Web.UI.Data;
using SelleZo.Sequence.Design.Web.UI.Messaging;
using SelleZo.Sequence.Messaging;

namespace SelleZo.Sequence.Design.Web.UI.Activities.DatabaseListener 
{
	public class DatabaseListenerActivityDetails : ActivityDesignerView
	{
		protected TextBox ConnectionStringTextBox;
		protected Button ConnectionStringButton;
		protected TextBox QueryTextBox;
		protected TextBox KeyFieldTextBox;
		protected TextBox KeyValueTextBox;
		protected Button KeyValueButton;
		protected CheckBox BlockingCheckBox;
		protected CheckBox MessageCheckBox;
		protected Button OpenMessageButton;

		protected override void OnPreRender(System.EventArgs e)
		{
			// The dialogs below name their target text box by ID and OnMessageCheckBoxClick works
			// on the checkbox, so these controls are registered on the client first.
			this.RegisterControlOnClient(MessageCheckBox);
			this.RegisterControlOnClient(OpenMessageButton);
			this.RegisterControlOnClient(KeyValueTextBox);
			this.RegisterControlOnClient(ConnectionStringTextBox);
			
			var activity = (DatabaseListenerActivity)Host.WorkflowElement;

			var dbOptions = new ConnectionStringsWizardOptions(this);
			dbOptions.ClientValueControl = ConnectionStringTextBox.ID;
			ConnectionStringButton.OnClientClick = Page.ClientScript.GetShowModalDialogReference(dbOptions);

			var optionsKey = new WorkflowExpressionWizardOptions(this, (Workflow)activity.Parent, activity)
			{
				PageTitle = "Database Listener Activity",
				WizardTitle = "Key Value Expression",
				ClientValueControl = KeyValueTextBox.ID,
				ExpressionFormat = SelleZo.Sequence.Expressions.SqExpressionFormat.Object
			};
			KeyValueButton.OnClientClick = Page.ClientScript.GetShowModalDialogReference(optionsKey);

			MessageCheckBox.Attributes.Add("onclick", "OnMessageCheckBoxClick()");

			OpenMessageButton.OnClientClick = Page.ClientScript.GetOpenWindowReference(
				new MessageActivityOpenWindowOptions(activity, this));

			// Only the first render reads from the activity; later renders keep whatever the user
			// has typed.
			if (!Initialized)
			{
				// When the dialog is loaded for the first time 

				if (!activity.Message.Enabled)
				{
					OpenMessageButton.Attributes.Add("disabled", "disabled");
				}
				else
				{
					MessageCheckBox.Checked = true;
				}

				// An empty name is shown as the default connection's name, and SaveTo maps that
				// name back to empty, so the round trip keeps the activity on the default
				// connection.
				if (String.IsNullOrEmpty(activity.ConnectionStringName))
				{
					// It uses the default connection
					ConnectionStringTextBox.Text = DbConnectionDefinition.DefaultConnectionName;
				}
				else
				{
					ConnectionStringTextBox.Text = activity.ConnectionStringName;
				}
				QueryTextBox.Text = activity.CommandText;
				KeyFieldTextBox.Text = activity.KeyField;
				// A null KeyValue leaves the box as it is, but SaveTo always writes the box's text
				// back to KeyValue.
				if (activity.KeyValue != null)
				{
					KeyValueTextBox.Text = activity.KeyValue.ToString();
				}
				BlockingCheckBox.Checked = activity.IsBlocking;
				Initialized = true;
			}
			else
			{
				// On postback the disabled attribute is rebuilt from the posted checkbox, so a
				// toggle made on the client carries over into the next render.
				if (MessageCheckBox.Checked)
				{
					OpenMessageButton.Attributes.Remove("disabled");
				}
				else
				{
					OpenMessageButton.Attributes.Add("disabled", "disabled");
				}
			}
            base.OnPreRender(e);
		}        

		protected override void Render(System.Web.UI.HtmlTextWriter writer)
		{
			// Set at render time so the box is read-only whichever branch OnPreRender took; its
			// value is meant to come from the connection-string dialog.
			this.ConnectionStringTextBox.ReadOnly = true;
			base.Render(writer);
		}

		public override void SaveTo(Activity workflowElement)
		{
			var activity = (DatabaseListenerActivity)workflowElement;
			if (ConnectionStringTextBox.Text == DbConnectionDefinition.DefaultConnectionName)
			{
				activity.ConnectionStringName = string.Empty;
			}
			else
			{
				activity.ConnectionStringName = ConnectionStringTextBox.Text;
			}
			activity.CommandText = QueryTextBox.Text;
			activity.KeyField = KeyFieldTextBox.Text;
			activity.KeyValue = KeyValueTextBox.Text;
			activity.IsBlocking = BlockingCheckBox.Checked;
			activity.Message.Enabled = MessageCheckBox.Checked;
		}
	}
}
