/*
 * Hosts the formatter designer of a visual inside the visual editor. A second designer host is
 * created lazily over the primary Host, and this view registers itself as that host's root and
 * component resolution services. The nested designer therefore sees the primary designer's visual
 * as its root and that visual's formatter as its component; a formatter is created from the visual
 * type's VisualFormatterAttribute when none is set. On load, the nested designer's view is placed
 * in the page and handed to the editor. SaveTo passes saving on to that same view.
 */
using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.DataStreams;
using SelleZo.Sequence.DataStreams.ComponentModel;

namespace SelleZo.Sequence.DataStreams.Design.Views.Visuals
{
	public class VisualFormat : VisualComponentDesignerView, IRootComponentResolutionService, IComponentResolutionService
	{
		/// <summary>
		/// Created on the first read of VisualFormatterDesignerHost and reused for the rest of the
		/// request.
		/// </summary>
		private IComponentDesignerHost visualFormatterDesignerHost;

		#region HTML Mappings
		protected PlaceHolder VisualFormatterEditorPlaceHolder; 
		#endregion

		#region Properties
		public IComponentDesignerHost VisualFormatterDesignerHost
		{
			get
			{
				if (visualFormatterDesignerHost == null)
				{
					visualFormatterDesignerHost = new ComponentDesignerHost(Context, Host);
					// Preferr to use this services with precedence over the one that comes from Host (primary host)
					visualFormatterDesignerHost.AddService(typeof(IRootComponentResolutionService), this);
					visualFormatterDesignerHost.AddService(typeof(IComponentResolutionService), this);
					// Replace the IComponentAuthorizationService since the context serice is on the root.
					visualFormatterDesignerHost.ReplaceService(typeof(IComponentAuthorizationService), Host.GetService(typeof(IComponentAuthorizationService)));
				}
				return visualFormatterDesignerHost;
			}
		}

		#endregion
		#region Events

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
		}

		protected override void OnLoad(EventArgs e)
		{
			// Reading the property builds the nested host on first use; when it yields no
			// designer, nothing is added and Initialized is left as it was.
			var designer = VisualFormatterDesignerHost.Designer;
			if (designer != null)
			{
				var visualEditor = designer.GetView(WebDesignerWindowType.View) as Control;

				if (visualEditor != null)
				{
					// A fixed ID keeps the editor's control IDs the same on every request, so
					// posted values map back to it.
					visualEditor.ID = "VisualFormatterEditor";
					VisualFormatterEditorPlaceHolder.Controls.Add(visualEditor);

					var visualFormatterEditor = visualEditor as IVisualFormatterEditor;
					if (visualFormatterEditor != null)
					{
						Editor.SetVisualFormatterEditor(visualFormatterEditor);
					}
				}

				Initialized = true;
			}

			base.OnLoad(e);
		}

		#endregion
		#region IComponentResolutionService implementation

		string IComponentResolutionService.BaseQuery
		{
			get
			{
				return string.Empty;
			}
		}

		string IRootComponentResolutionService.BaseQuery
		{
			get
			{
				return string.Empty;
			}
		}

		object IComponentResolutionService.GetComponent(IComponentDesignerHost host, object parent)
		{
			VisualFormatter formatter = null;
			var visual = parent as Visual;
			if (visual != null)
			{
				formatter = visual.Formatter;
				if (formatter == null)
				{
					var visualAttr = visual.GetType().GetCustomAttributes(typeof(VisualFormatterAttribute), true).Cast<VisualFormatterAttribute>().FirstOrDefault();
					// Example: a visual without a formatter, whose type carries a
					// VisualFormatterAttribute naming type F, gets a new F. The new F is stored on
					// the visual, so later calls return that same instance.
					formatter = (VisualFormatter)Activator.CreateInstance(visualAttr.VisualFormatterType);
					visual.Formatter = formatter;
				}
			}
			return formatter;
		}

		object IRootComponentResolutionService.GetRootComponent(IComponentDesignerHost host)
		{
			// The root is the component of the primary designer, which is the visual being edited
			// rather than the primary host's own root.
			return Host.Designer.Component;
		}

		#endregion

		/// <summary>
		/// When validation has failed, nothing is written. Otherwise the nested designer's view,
		/// which must implement IComponentDesignerView, saves into the visual.
		/// </summary>
		public override void SaveTo(Visual component)
		{
			if (!Page.IsValid)
			{
				// Designer page validation
				return;
			}

			((IComponentDesignerView)VisualFormatterDesignerHost.Designer.GetView(WebDesignerWindowType.View)).SaveTo(component);
		}
	}
}
