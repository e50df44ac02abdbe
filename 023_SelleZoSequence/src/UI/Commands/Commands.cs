using System.Collections.Generic;

namespace SelleZo.Sequence.UI.Commands
{
	/// <summary>
	/// A command a tool bar item or menu runs; Id names it to the code that handles it.
	/// </summary>
	public abstract class Command
	{
		public string Id { get; set; }
	}

	/// <summary>
	/// Runs on the server: the host executes the command its Id names.
	/// </summary>
	public class InvokeCommand : Command
	{
	}

	/// <summary>
	/// Opens the page at Url in a modal dialog of the given size; each result the dialog can
	/// close with ("OK"...) may name the command to run then.
	/// </summary>
	public class OpenDialogCommand : Command
	{
		private readonly List<CommandResult> results = new List<CommandResult>();

		public string Url { get; set; }

		public string Width { get; set; }

		public string Height { get; set; }

		public IList<CommandResult> Results
		{
			get { return results; }
		}
	}

	/// <summary>
	/// A value a dialog closes with and the command that value runs.
	/// </summary>
	public class CommandResult
	{
		public string Value { get; set; }

		public Command Command { get; set; }
	}

	/// <summary>
	/// Opens Url in a browser window named Name, with the window features given.
	/// </summary>
	public class OpenWindowCommand : Command
	{
		public OpenWindowCommand()
		{
			Resizable = true;
			Scrollable = true;
			ShowLocation = true;
			ShowMenuBar = true;
			ShowStatusBar = true;
			ShowToolBar = true;
		}

		public string Url { get; set; }

		public string Name { get; set; }

		public string Width { get; set; }

		public string Height { get; set; }

		public string Left { get; set; }

		public string Top { get; set; }

		public bool FullScreen { get; set; }

		public bool ShowLocation { get; set; }

		public bool ShowMenuBar { get; set; }

		public bool Resizable { get; set; }

		public bool Scrollable { get; set; }

		public bool ShowStatusBar { get; set; }

		public bool ShowToolBar { get; set; }

		/// <summary>
		/// The new page replaces the current entry of the window's history.
		/// </summary>
		public bool Replace { get; set; }
	}

	/// <summary>
	/// Calls the client function FunctionName with the parameters' values.
	/// </summary>
	public class JavaScriptCommand : Command
	{
		private readonly List<CommandParameter> parameters = new List<CommandParameter>();

		public string FunctionName { get; set; }

		public IList<CommandParameter> Parameters
		{
			get { return parameters; }
		}
	}

	public class CommandParameter
	{
		public string Name { get; set; }

		public object Value { get; set; }
	}

	/// <summary>
	/// A tool bar: its items in order.
	/// </summary>
	public class ToolBar
	{
		private readonly List<ToolBarItem> items = new List<ToolBarItem>();

		public string Id { get; set; }

		public IList<ToolBarItem> Items
		{
			get { return items; }
		}
	}

	/// <summary>
	/// A tool bar item: the command it runs, its image (a file name of the theme's tool bar
	/// images), text, tooltip and CSS class.
	/// </summary>
	public class ToolBarItem
	{
		public Command Command { get; set; }

		public string Image { get; set; }

		public string Text { get; set; }

		public string Tooltip { get; set; }

		public string CssClass { get; set; }
	}

	/// <summary>
	/// Makes the URLs of command documents ("~/...") usable by the client.
	/// </summary>
	public interface IUrlResolver
	{
		string ResolveUrl(string relativeUrl);
	}
}
