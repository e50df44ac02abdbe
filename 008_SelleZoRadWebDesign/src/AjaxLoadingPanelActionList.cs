/*
 * Builds the designer smart-tag panel for a RadAjaxLoadingPanel. The panel can offer a command
 * that inserts a ScriptManager at the top of the page, followed by four editable settings under a
 * "General" header. Each property setter sends its new value through
 * ControlDesigner.InvokeTransactedChange. That call runs the matching callback, which writes the
 * value through TypeDescriptor inside a designer transaction. The root designer is looked up once
 * from the component's IDesignerHost and cached, and both the ScriptManager check and the
 * insertion depend on it.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Web.UI.Design;
using System.Web.UI;
using SelleZo.Rad.Web.UI;
using System.Windows.Forms;

namespace SelleZo.Rad.Web.Design
{
	public class AjaxLoadingPanelActionList: DesignerActionList
	{
		private WebFormsRootDesigner _rootDesigner;

		public AjaxLoadingPanelActionList(ControlDesigner designer) : base (designer.Component) { }

		/// <summary>
		/// Scans every component in the root component's site container and returns false as soon
		/// as one is a ScriptManager, so an empty container counts as missing.
		/// </summary>
		private bool IsScriptManagerMissing()
		{
			foreach(IComponent comp in this.RootDesigner.Component.Site.Container.Components)
				if(comp is ScriptManager)
					return false;
			return true;
		}

		/// <summary>
		/// Resolved on first use from the designer host's root component, then reused from
		/// _rootDesigner.
		/// </summary>
		private WebFormsRootDesigner RootDesigner
		{
			get
			{
				if(_rootDesigner == null)
				{
					IDesignerHost host = (IDesignerHost)this.Component.Site.GetService(typeof(IDesignerHost));
					_rootDesigner = (WebFormsRootDesigner)host.GetDesigner(host.RootComponent);
				}
				return _rootDesigner;
			}
		}

		protected void AddScriptManager()
		{
			// Checked again here so the command adds nothing if a ScriptManager already exists by
			// the time it runs.
			if (this.IsScriptManagerMissing())
				this.RootDesigner.AddControlToDocument(new ScriptManager(), null, ControlLocation.First);
		}

		public override DesignerActionItemCollection GetSortedActionItems()
		{
			var items = new DesignerActionItemCollection();
			
			// The command appears only when the root is a Page with no ScriptManager; it names the
			// method "AddScriptManager" by string, and true also exposes it as a designer verb.
			if(this.RootDesigner.Component is System.Web.UI.Page && this.IsScriptManagerMissing())
				items.Add(new DesignerActionMethodItem(this, "AddScriptManager", "Add ScriptManager", true));

			// Each property item names a public property below by string, so renaming one means
			// updating its string here.
			items.Add(new DesignerActionHeaderItem("General Features:", "General"));
			items.Add(new DesignerActionPropertyItem("IsSticky", "Is sticky", "General", ""));
			items.Add(new DesignerActionPropertyItem("InitialDelayTime", "Initial delay time", "General", ""));
			items.Add(new DesignerActionPropertyItem("MinDisplayTime", "Min display time", "General", ""));
			items.Add(new DesignerActionPropertyItem("Transparency", "Transparency", "General", ""));

			return items;
		}


		public bool IsSticky
		{
			get { return ((RadAjaxLoadingPanel)this.Component).IsSticky; }
			set
			{
				// The previous cursor is restored in finally even if the change throws; the other
				// three setters repeat this pattern.
				var oldCursor = Cursor.Current;
				try
				{
					Cursor.Current = Cursors.WaitCursor;
					ControlDesigner.InvokeTransactedChange(this.Component, new TransactedChangeCallback(IsStickyCallback), value, "");
				}
				finally
				{
					Cursor.Current = oldCursor;
				}
			}
		}

		public int InitialDelayTime
		{
			get { return ((RadAjaxLoadingPanel)this.Component).InitialDelayTime; }
			set
			{
				var oldCursor = Cursor.Current;
				try
				{
					Cursor.Current = Cursors.WaitCursor;
					ControlDesigner.InvokeTransactedChange(this.Component, new TransactedChangeCallback(InitialDelayTimeCallback), value, "");
				}
				finally
				{
					Cursor.Current = oldCursor;
				}
			}
		}

		public int MinDisplayTime
		{
			get { return ((RadAjaxLoadingPanel)this.Component).MinDisplayTime; }
			set
			{
				var oldCursor = Cursor.Current;
				try
				{
					Cursor.Current = Cursors.WaitCursor;
					ControlDesigner.InvokeTransactedChange(this.Component, new TransactedChangeCallback(MinDisplayTimeCallback), value, "");
				}
				finally
				{
					Cursor.Current = oldCursor;
				}
			}
		}

		public int Transparency
		{
			get { return ((RadAjaxLoadingPanel)this.Component).Transparency; }
			set
			{
				var oldCursor = Cursor.Current;
				try
				{
					Cursor.Current = Cursors.WaitCursor;
					ControlDesigner.InvokeTransactedChange(this.Component, new TransactedChangeCallback(TransparencyCallback), value, "");
				}
				finally
				{
					Cursor.Current = oldCursor;
				}
			}
		}

		protected bool IsStickyCallback(object context)
		{
			// Defaults to toggling the current value, but a bool context, as the setter passes,
			// replaces it.
			bool val = !((RadAjaxLoadingPanel)this.Component).IsSticky;
			if (context is bool)
				val = (bool)context;

			// Setting through the property descriptor rather than assigning directly lets the
			// designer's change notifications see the edit.
			TypeDescriptor.GetProperties(typeof(RadAjaxLoadingPanel))["IsSticky"].SetValue(this.Component, val);

			// Returning true tells InvokeTransactedChange to commit the transaction.
			return true;
		}

		protected bool InitialDelayTimeCallback(object context)
		{
			// The context is unboxed directly, so anything but a boxed int throws
			// InvalidCastException.
			int val = (int)context;

			TypeDescriptor.GetProperties(typeof(RadAjaxLoadingPanel))["InitialDelayTime"].SetValue(this.Component, val);

			return true;
		}

		protected bool MinDisplayTimeCallback(object context)
		{
			int val = (int)context;

			TypeDescriptor.GetProperties(typeof(RadAjaxLoadingPanel))["MinDisplayTime"].SetValue(this.Component, val);

			return true;
		}

		protected bool TransparencyCallback(object context)
		{
			int val = (int)context;

			TypeDescriptor.GetProperties(typeof(RadAjaxLoadingPanel))["Transparency"].SetValue(this.Component, val);

			return true;
		}
	} 
}
