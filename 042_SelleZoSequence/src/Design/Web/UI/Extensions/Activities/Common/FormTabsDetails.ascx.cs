/*
 * Lets the user choose which other form activities of the same workflow appear as tabs of the
 * activity being designed. The chosen tabs are kept as an id-to-name dictionary in ViewState,
 * seeded once from the activity's tab references and then changed by the add and remove button
 * handlers across postbacks. On each render the two list boxes are rebound from that dictionary:
 * one shows the candidate forms not yet chosen and the other shows the chosen ones, both sorted by
 * name. SaveTo replaces the target activity's tab references with the ids in the dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Design.Web.UI.Extensions.Activities.Common
{
    public class FormTabsDetails : ActivityDesignerView
    {
        /// <summary>
        /// Per-request cache of the ViewState dictionary; it is empty at the start of each request
        /// and filled by the Tabs getter.
        /// </summary>
        private Dictionary<Guid, String> tabs;

        protected ListBox activitiesListBox;
        protected Button addTabButton;
        protected Button removeTabButton;
        protected ListBox selectedActivitiesListBox;

        private Activity Activity { get { return base.Host.WorkflowElement; } }

        /// <summary>
        /// Seeds ViewState first if needed and then reads it, so every caller works on the current
        /// selection, including the initial one taken from the activity.
        /// </summary>
        private Dictionary<Guid, String> Tabs
        {
            get
            {
                if (tabs == null)
                {
                    EnsureTabsCollection();
                    tabs = ViewState.Get<Dictionary<Guid, String>>("Tabs");                        
                }

                return tabs;
            }
        }        

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
        }

        protected void AddTab(string name, Guid formActivityId)
        {
            // Dictionary.Add throws if the id is already in the selection.
            Tabs.Add(formActivityId, name);
        }

        protected void RemoveTab(Guid formActivityId)
        {
            // Removing an id that is not present leaves the dictionary unchanged.
            Tabs.Remove(formActivityId);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);                     
            
            // Candidates are all workflow activities other than this one that implement either
            // form-activity interface. ToDictionary throws if two activities share an Id.
            var formsActivities = Activity.Workflow.Activities.Where(act => act != Activity && (act is SelleZo.Sequence.Forms.Activities.IFormActivity || act is SelleZo.Sequence.Activities.IFormActivity)).ToDictionary(k => k.Id, v => v.Name);

            // Except compares whole id-name pairs, so a chosen form is hidden here only when both
            // its id and its name match the stored entry.
            activitiesListBox.DataSource = formsActivities.Except(Tabs).OrderBy(t => t.Value);
            activitiesListBox.DataTextField = "Value";
            activitiesListBox.DataValueField = "Key";
            activitiesListBox.DataBind();

            selectedActivitiesListBox.DataSource = Tabs.OrderBy(t => t.Value);
            selectedActivitiesListBox.DataTextField = "Value";
            selectedActivitiesListBox.DataValueField = "Key";
            selectedActivitiesListBox.DataBind();

            // Double-clicking an item clicks the matching button in the browser, so the same
            // server-side add or remove handler runs.
            activitiesListBox.Attributes.Add("ondblclick", "addTabButton.click();");
            selectedActivitiesListBox.Attributes.Add("ondblclick", "removeTabButton.click();");

            this.RegisterControlOnClient(activitiesListBox);
            this.RegisterControlOnClient(selectedActivitiesListBox);
            this.RegisterControlOnClient(addTabButton);
            this.RegisterControlOnClient(removeTabButton);
        }

        private void EnsureTabsCollection()
        {
            // Seeding only when the key is absent keeps the user's unsaved add and remove changes
            // across postbacks.
            if (ViewState["Tabs"] == null)
            {
                ActivityReferenceCollection tabs = GetActivityReferenceCollection(Activity);
                // References whose Activity resolves to null are dropped. Each remaining
                // activity's current name is stored for display.
                ViewState.Set("Tabs", tabs.Where(t => t.Activity != null).Select(t => t.Activity).ToDictionary(k => k.Id, v => v.Name));
            }
        }

        public override void SaveTo(Activity workflowElement)
        {
            base.SaveTo(workflowElement);

            ActivityReferenceCollection tabs = GetActivityReferenceCollection(workflowElement);
            // The target's tabs are cleared and rebuilt, so it ends up with exactly the ids in the
            // dictionary, in dictionary order.
            tabs.Clear();

            foreach (KeyValuePair<Guid, string> pair in Tabs)
            {
                tabs.Add(new ActivityReference(pair.Key));
            }
        }

        protected void AddTabButtonClick(object sender, EventArgs e)
        {
            Guid activityId;
            // Only a selected value that parses as a Guid adds a tab. The item's display text
            // becomes the stored name.
            if (GuidUtil.TryParse(activitiesListBox.SelectedValue, out activityId))
            {
                AddTab(activitiesListBox.SelectedItem.Text, activityId);
            }
        }

        protected void RemoveTabButtonClick(object sender, EventArgs e)
        {
            Guid activityId;
            if (GuidUtil.TryParse(selectedActivitiesListBox.SelectedValue, out activityId))
            {
                RemoveTab(activityId);
            }
        }

        /// <summary>
        /// Picks the Tabs collection by concrete type. Any type other than the first two is cast to
        /// the Forms FormActivity, and that cast throws if the activity is not one.
        /// </summary>
        private ActivityReferenceCollection GetActivityReferenceCollection(Activity activity)
        {
            if (activity is SelleZo.Sequence.Activities.FormActivity)
            {
                return ((SelleZo.Sequence.Activities.FormActivity)activity).Tabs;
            }

            if (activity is SelleZo.Sequence.Forms.Activities.TaskActivity)
            {
                return ((SelleZo.Sequence.Forms.Activities.TaskActivity)activity).Tabs;
            }

            return ((SelleZo.Sequence.Forms.Activities.FormActivity)activity).Tabs;
        }
    }
}
