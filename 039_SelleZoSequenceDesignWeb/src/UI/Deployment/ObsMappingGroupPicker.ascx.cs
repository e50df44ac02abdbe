/*
 * Lets the user pick one group from an ObsTree, with the choice held in a text box and hidden
 * fields for the group's name, id and path. Height and ParentGroupId pass straight through to the
 * tree. On the server, the chosen id is read back from the posted hidden id field.
 */
namespace SelleZo.Sequence.Design.Web.UI.Deployment
{
    using System;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using SelleZo.Sequence.BuiltInCommands.Web.UI;
    using SelleZo.Sequence.Client.Web;
    using SelleZo.Sequence.Design.Web.UI.Obs;
    using SelleZo.Sequence.Design.Web.UI.WebControls;

    public class ObsMappingGroupPicker : SequenceUserControl
    {
        private int selectedGroupId;
        protected ObsTree ObsTree;
        protected TextBox groupNameTextBox;
        protected HiddenField groupIdHidden;
        protected HiddenField groupPathHidden;
        protected CustomValidator GroupSelectedValidator;

        public string ClientGroupSelectedEvent { get; set; }

        public Unit Height
        {
            get { return ObsTree.Height; }
            set { ObsTree.Height = value; }
        }

        /// <summary>
        /// Null when the hidden id field holds no integer, for example when it is empty; otherwise
        /// the parsed id.
        /// </summary>
        internal int? SelectedResourceGroupId
        {
            get
            {
                int selectedId;

                if (int.TryParse(this.groupIdHidden.Value, out selectedId))
                {
                    return selectedId;
                }

                return null;
            }
        }

        public int ParentGroupId
        {
            get
            {
                return ObsTree.ParentGroupId;
            }

            set
            {
                ObsTree.ParentGroupId = value;
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            this.RegisterControlOnClient(this.groupIdHidden);
            this.RegisterControlOnClient(this.groupNameTextBox);
            this.RegisterControlOnClient(this.groupPathHidden);

            // When a client handler is set, it is attached to the text box's change event.
            if (!string.IsNullOrEmpty(this.ClientGroupSelectedEvent))
            {
                this.groupNameTextBox.Attributes.Add("onchange", this.ClientGroupSelectedEvent);
            }
        }

        /// <summary>
        /// Passes only when the hidden id field parses as an integer; an empty value fails.
        /// </summary>
        protected void GroupSelectedValidatorServerValidate(object source, ServerValidateEventArgs args)
        {
            args.IsValid = int.TryParse(this.groupIdHidden.Value, out selectedGroupId);
        }
    }
}
