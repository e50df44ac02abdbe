/*
 * Designer view for a job definition's command that edits the command in a property grid and keeps
 * the edited instance across postbacks. The command is read from the definition on first use and
 * handed to the grid when the grid asks for it. SaveTo writes it back to the definition, and it is
 * round-tripped through view state as bytes produced by NetDataContractSerializer.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Permissions;
using System.Runtime.Serialization;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.WebControls;

namespace SelleZo.Sequence.Jobs.Design.Web.UI
{
	/// <summary>
	/// Represents a design view for the <see cref="Command"/> of a <see cref="JobDefinition"/>.
	/// </summary>
	public class CommandDesignerView : JobDefinitionDesignerView
	{
		protected PropertyGrid CommandPropertyGrid;

		/// <summary>
		/// Gets or sets the <see cref="Jobs.Command"/> for use by the designer.
		/// </summary>
		private Command Command
		{
			get
			{
				// Once a command is held, including one restored from view state, it is used
				// instead of the definition's command.
				if (command == null)
				{
					command = Definition.Command;
				}

				return command;
			}
			set { command = value; }
		}
		private Command command;

		/// <summary>
		/// Called by the ASP.NET page framework to notify server controls that use composition-based implementation to create any child controls they contain in preparation for posting back or rendering.
		/// </summary>
		protected override void CreateChildControls()
		{
			base.CreateChildControls();
			// The grid asks for its object through this event, so it edits the same Command
			// instance that SaveTo writes back.
			CommandPropertyGrid.RetrieveSelectedObject += OnCommandPropertyGridRetrieveSelectedObject;
		}

		/// <summary>
		/// Saves the designer state to the jobDefinition JobDefinition instance.
		/// </summary>
		/// <param name="component">The <see cref="Jobs.JobDefinition"/> to save the designer state to.</param>
		protected internal override void SaveTo(JobDefinition component)
		{
			component.Command = Command;
		}

		/// <summary>
		/// Loads the page state from a previously saved page view state object.
		/// </summary>
		/// <param name="savedState">An System.Object that represents the page view state to restore. </param>
		protected override void LoadViewState(object savedState)
		{
			object[] state = savedState as object[];

			// Only the two-element array from SaveViewState is accepted; its second slot holds the
			// serialized command bytes.
			if (state != null && state.Length == 2)
			{
				base.LoadViewState(state[0]);
				Command = DeserializeCommand((byte[])state[1]);
			}
		}

		/// <summary>
		/// Saves any user control view-state changes that have occurred since the last page postback.
		/// </summary>
		///
		/// <returns>
		/// Returns the user control's current view state. If there is no view state associated with the control, it returns null.
		/// </returns>
		protected override object SaveViewState()
		{
			Command command = Command;

			// Reading the Command property here fills it from the definition if nothing was loaded
			// yet, so view state carries the definition's current command.
			return new object[] { base.SaveViewState(), SerializeCommand(command) };
		}

		/// <summary>
		/// Handles the <see cref="PropertyGrid.RetrieveSelectedObject"/> event of the <see cref="CommandPropertyGrid"/>.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnCommandPropertyGridRetrieveSelectedObject(object sender, EventArgs e)
		{
			CommandPropertyGrid.SelectedObject = Command;
		}

		/// <summary>
		/// Serializes the command.
		/// </summary>
		/// <param name="command"></param>
		/// <returns></returns>
		private static byte[] SerializeCommand(Command command)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				// NetDataContractSerializer writes type information into the stream, so the
				// concrete Command subtype comes back on deserialization without a list of known
				// types.
				NetDataContractSerializer serializer = new NetDataContractSerializer();
				serializer.Serialize(stream, command);

				stream.Flush();
				stream.Position = 0;

				return stream.ToArray();
			}
		}

		/// <summary>
		/// Deserializes the command.
		/// </summary>
		/// <param name="data"></param>
		/// <returns></returns>
		private static Command DeserializeCommand(byte[] data)
		{
			using (MemoryStream stream = new MemoryStream(data))
			{
				stream.Flush();
				stream.Position = 0;

				NetDataContractSerializer serializer = new NetDataContractSerializer();
				return (Command)serializer.Deserialize(stream);
			}
		}
	}
}
