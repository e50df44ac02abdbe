/*
 * Designer view built around a WizardForm. When the query string carries a details key, creating
 * child controls selects a page on the first request and replaces that page's footer with Ok and
 * Cancel buttons. Saving walks the control tree of every wizard page and hands the component to
 * each nested IComponentDesignerView it finds.
 */
using SelleZo.Sequence.Design.Web.UI.WebControls;
using System;
using System.Linq;
using System.Web;
using System.Web.UI;

namespace SelleZo.Sequence.Design.Web.UI
{
	public abstract class ComponentDesignerWizardView<T> : ComponentDesignerView<T>, IComponentWizardView
	{
		public abstract WizardForm Wizard { get; }

		public virtual bool AutoAttachSaveEvents
		{
			get
			{
				return true;
			}
		}

		public virtual bool AutoAttachCancelEvents
		{
			get
			{
				return true;
			}
		}

		protected virtual int DetailsPageIndex
		{
			get
			{
				int index;

				// An absent or non-integer details value yields -1, which CreateChildControls
				// replaces with DefaultDetailsPageIndex; for example ?details=2 gives 2 and
				// ?details=x gives -1.
				if (Int32.TryParse(this.Request.QueryString["details"], out index))
				{
					return index;
				}

				return -1;
			}
		}

		protected virtual int DefaultDetailsPageIndex
		{
			get
			{
				return 0;
			}
		}

		protected bool ShowDetails
		{
			get
			{
				// True whenever the key is present, even if its value is empty or not a number.
				return this.Request.QueryString.AllKeys.Contains("details");
			}
		}

		protected override void CreateChildControls()
		{
			base.CreateChildControls();

			if (ShowDetails)
			{
				// The page is chosen only on the first request, so postbacks keep whatever page
				// the user has moved to.
				if (!Page.IsPostBack)
				{
					int index = DetailsPageIndex;

					if (index == -1)
					{
						index = DefaultDetailsPageIndex;
					}

					Wizard.ActivePageIndex = index;
				}

				var page = Wizard.ActivePage as WizardTemplatedPage;

				if (page != null)
				{
					// The footer is rebuilt on every request, postbacks included, so the Ok and
					// Cancel buttons exist again when their command events are processed.
					page.FooterTemplateContainer.Controls.Clear();
					var group = new WizardButtonGroup();

					group.Controls.Add(new WizardButton()
					{
						ButtonType = WizardButtonType.Ok,
						CommandName = "Ok"
					});

					group.Controls.Add(new LiteralControl() { Text = " " });

					group.Controls.Add(new WizardButton()
					{
						ButtonType = WizardButtonType.Cancel,
						CommandName = "Cancel"
					});

					page.FooterTemplateContainer.Controls.Add(group);
				}
			}
		}

		public override void SaveTo(T workflowElement)
		{
			foreach (WizardPage page in this.Wizard.WizardPages)
			{
				if (page is WizardTemplatedPage)
				{
					// For templated pages the search starts at the content container, so the
					// footer buttons are not part of the walk.
					SaveToRecursive(((WizardTemplatedPage)page).ContentTemplateContainer, workflowElement);
				}
				else
				{
					SaveToRecursive(page, workflowElement);
				}
			}
		}

		void SaveToRecursive(Control control, T workflowElement)
		{
			// A nested view saves itself and its children are not visited, so any view inside it
			// is reached only through its own SaveTo.
			if (control is IComponentDesignerView)
			{
				((IComponentDesignerView)control).SaveTo(workflowElement);
			}
			else
			{
				foreach (Control child in control.Controls)
				{
					SaveToRecursive(child, workflowElement);
				}
			}
		}
	}
}
