/*
 * Edits an activity's name, alias and description in three text inputs. On the first pre-render,
 * the inputs are filled from the activity and the Initialized flag is set. The activity comes from
 * the designer host when one is attached, or otherwise from the hosting component page's designer.
 * SaveTo copies the inputs back only once that flag is set, so the activity is never changed from
 * a form that was never filled. A startup script calls the client OnNameChanged function on every
 * input event of the name box.
 */
using System;
using SelleZo.Sequence;
using SelleZo.Sequence.Design.Web.UI.Activities;


namespace SelleZo.Sequence.Design.Web.UI.Activities
{
    public partial class ActivityDetails : ActivityDesignerView, IComponentDesignerView
    {
        protected System.Web.UI.WebControls.TextBox NameTextBox;
        protected System.Web.UI.WebControls.RegularExpressionValidator Regularexpressionvalidator1;
        protected System.Web.UI.WebControls.TextBox AliasTextBox;
        protected SelleZo.Sequence.Forms.Web.UI.Controls.TextArea DescriptionTextBox;

        #region Properties

        /// <summary>
        /// Calls EnsureChildControls before reading, so the text box exists even if the page
        /// lifecycle has not yet built the control tree.
        /// </summary>
        internal string Name
        {
            get
            {
                this.EnsureChildControls();
                return this.NameTextBox.Text;
            }
        }

        internal string Alias
        {
            get
            {
                this.EnsureChildControls();
                return this.AliasTextBox.Text;
            }
        }

        internal string Description
        {
            get
            {
                this.EnsureChildControls();
                return this.DescriptionTextBox.Text;
            }
        }

        #endregion

        #region Base Overrides

        protected override void OnPreRender(EventArgs e)
        {
            this.RegisterControlOnClient(this.NameTextBox);
            this.RegisterControlOnClient(this.AliasTextBox);
            // Filling only while Initialized is false keeps later postbacks from overwriting what
            // the user typed with the stored values.
            if (!Initialized)
            {
                Activity activity = null;
                if (this.Host != null)
                {
                    activity = this.Host.WorkflowElement;
                }
                else
                {
                    if (this.Page is IComponentPage)
                    {
                        activity = (Activity)((IComponentPage)this.Page).Host.Designer.Component;
                    }
                }
                this.NameTextBox.Text = activity.Name;
                this.AliasTextBox.Text = activity.Alias;
                this.DescriptionTextBox.Text = activity.Description;
                Initialized = true;
            }
            // Binds through the server-generated ClientID, because the rendered id differs from
            // the server id. The fixed key OnNameChanged means the script is registered once for
            // this control type.
            string script = @"
$(""#" + NameTextBox.ClientID + @""").on(""input"", function (e){
    OnNameChanged();
});
";
            System.Web.UI.ScriptManager.RegisterStartupScript(this, this.GetType(), "OnNameChanged", script, true);
            base.OnPreRender(e);
        }

        /// <summary>Save the details to the activity provided</summary>
        /// <param name="activity">The target activity</param>
        public override void SaveTo(SelleZo.Sequence.Activity activity)
        {
            // Without this guard, a save before the first pre-render would copy empty inputs over
            // the activity's name, alias and description.
            if (Initialized)
            {
                activity.Name = this.NameTextBox.Text;
                activity.Alias = this.AliasTextBox.Text;
                activity.Description = this.DescriptionTextBox.Text;
            }
        }

        /// <summary>
        /// The explicit interface form casts the untyped component, so passing anything other than
        /// an Activity throws InvalidCastException.
        /// </summary>
        void IComponentDesignerView.SaveTo(object component)
        {
            this.SaveTo((Activity)component);
        }
        #endregion
    }
}
