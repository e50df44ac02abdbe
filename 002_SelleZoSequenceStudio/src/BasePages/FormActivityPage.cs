/*
 * Adds a lazily loaded form, chosen by FormId, to an activity page.
 */
namespace SelleZo.Sequence.Studio.BasePages
{
	using System;
	using SelleZo.Sequence.Activities;
    using SelleZo.Sequence.Design.Web.UI;
	using SelleZo.Sequence.Forms;

	public class FormActivityPage : ActivityPage<FormActivity>
	{
		private Guid formId;
		private bool formIdChanged;
		private Form form;

		public Guid FormId
		{
			get { return this.formId; }
			set
			{
				this.formId = value;
				this.formIdChanged = true;
				this.form = null;
			}
		}

		public Form FormObj
		{
			get
			{
				// Reloads after FormId changes and also whenever the cached form is null, so a
				// failed lookup is retried on the next read.
				if (this.formIdChanged || form == null)
				{
					// Workflow comes from ActivityPage and is the activity's own workflow when an
					// activity exists.
					if (this.Workflow != null)
					{
						this.form = this.Workflow.GetForm(this.formId);
					}
					else if (this.Activity != null && this.Activity.Form != null)
					{
						this.form = this.Activity.Form;
					}
					else
					{
						this.form = WorkflowElementHelper.GetForm(this.formId);
					}

					this.formIdChanged = false;
				}

				return this.form;
			}
		}
	}
}
