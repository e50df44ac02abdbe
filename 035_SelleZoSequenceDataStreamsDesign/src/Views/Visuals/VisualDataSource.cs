using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Design.Web;

namespace SelleZo.Sequence.DataStreams.Design.Views.Visuals
{
	/// <summary>
	/// The visual wizard's data step (its markup is not in the repository): the naming container of the translator
	/// designer views (<see cref="VisualTranslatorDesignerView{T}"/>), which find the translator through its
	/// <see cref="VisualTranslatorDesignerHost"/>. Built like <see cref="VisualFormat"/> for the formatter: a child
	/// designer host whose root is the visual being edited and whose component is the visual's translator; its
	/// editor view is placed in the step and saves into the visual.
	/// </summary>
	public class VisualDataSource : VisualComponentDesignerView, IRootComponentResolutionService, IComponentResolutionService
	{
		private IComponentDesignerHost visualTranslatorDesignerHost;

		protected PlaceHolder VisualTranslatorEditorPlaceHolder;

		public IComponentDesignerHost VisualTranslatorDesignerHost
		{
			get
			{
				if (visualTranslatorDesignerHost == null)
				{
					visualTranslatorDesignerHost = new ComponentDesignerHost(Context, Host);
					visualTranslatorDesignerHost.AddService(typeof(IRootComponentResolutionService), this);
					visualTranslatorDesignerHost.AddService(typeof(IComponentResolutionService), this);
					visualTranslatorDesignerHost.ReplaceService(typeof(IComponentAuthorizationService), Host.GetService(typeof(IComponentAuthorizationService)));
				}
				return visualTranslatorDesignerHost;
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			var designer = VisualTranslatorDesignerHost.Designer;
			if (designer != null && VisualTranslatorEditorPlaceHolder != null)
			{
				var translatorEditor = designer.GetView(WebDesignerWindowType.View) as Control;
				if (translatorEditor != null)
				{
					translatorEditor.ID = "VisualTranslatorEditor";
					VisualTranslatorEditorPlaceHolder.Controls.Add(translatorEditor);
				}

				Initialized = true;
			}

			base.OnLoad(e);
		}

		string IComponentResolutionService.BaseQuery
		{
			get { return string.Empty; }
		}

		string IRootComponentResolutionService.BaseQuery
		{
			get { return string.Empty; }
		}

		object IComponentResolutionService.GetComponent(IComponentDesignerHost host, object parent)
		{
			return (parent as Visual)?.Translator;
		}

		object IRootComponentResolutionService.GetRootComponent(IComponentDesignerHost host)
		{
			return Host.Designer.Component;
		}

		public override void SaveTo(Visual component)
		{
			if (!Page.IsValid)
			{
				return;
			}

			var view = VisualTranslatorDesignerHost.Designer?.GetView(WebDesignerWindowType.View) as IComponentDesignerView;
			if (view != null)
			{
				view.SaveTo(component);
			}
		}
	}
}
