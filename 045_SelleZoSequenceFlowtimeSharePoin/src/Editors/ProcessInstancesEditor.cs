/*
 * Edits the settings of a ProcessInstances web part. CreateChildControls builds three checkboxes,
 * a URL text box, a workflow-space drop-down filled from the engine's workflow definition service,
 * and a MonitoringPagesUrl user control loaded from a template. Each protected property calls
 * EnsureChildControls and then reads or writes one of those controls, so SyncChanges copies web
 * part values into the controls and ApplyChanges copies them back. Choosing a workspace posts back
 * at once and registers a client script through the update panel. The chosen workspace also forms
 * ServiceData, which pairs with the GetColumns address in Service.
 */
namespace SelleZo.Sequence.Flowtime.SharePoint.Editors
{
    using SelleZo.Sequence.Flowtime.Controls;
    using SelleZo.Sequence.Utility;
    using System;
    using System.Collections.Generic;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using SelleZo.Sequence.Runtime;

    public class ProcessInstancesEditor : InstancesEditor<ProcessInstancesGridControl>
    {
        private DropDownList workspacesDropDownList;

        private CheckBox displayQuickSearchAreaChk;

        private CheckBox expandQuickSearchAreaChk;

        private CheckBox displayMonitoringLinkChk;

        private TextBox monitoringPageUrlTextBox;

        /// <summary>
        /// Created only in CreateChildControls from an .ascx template, so any member that touches
        /// it must call EnsureChildControls first.
        /// </summary>
        private MonitoringPagesUrl monitoringPagesUrl;        

        #region Properties

        protected string DefaultMonitoringPageUrl
        {
            get
            {
                EnsureChildControls();

                return monitoringPageUrlTextBox.Text;
            }

            set
            {
                EnsureChildControls();

                monitoringPageUrlTextBox.Text = value;
            }
        }
        /// <summary>
        /// Parses the selected value back into a Guid, and the blank first entry carries
        /// Guid.Empty, so no chosen workspace reads as Guid.Empty. The setter needs the Guid to
        /// match an item's value, because DropDownList.SelectedValue throws
        /// ArgumentOutOfRangeException for a value not in its Items.
        /// </summary>
        protected Guid Workspace
        {
            get
            {
                EnsureChildControls();

                Guid workspaceId;

                GuidUtil.TryParse(workspacesDropDownList.SelectedValue, out workspaceId);

                return workspaceId;
            }

            set
            {
                EnsureChildControls();

                workspacesDropDownList.SelectedValue = value.ToString();
            }
        }

        protected bool DisplayQuickSearchArea
        {
            get
            {
                EnsureChildControls();

                return displayQuickSearchAreaChk.Checked;
            }

            set
            {
                EnsureChildControls();

                displayQuickSearchAreaChk.Checked = value;
            }
        }

        protected bool ExpandQuickSearchArea
        {
            get
            {
                EnsureChildControls();

                return expandQuickSearchAreaChk.Checked;
            }

            set
            {
                EnsureChildControls();

                expandQuickSearchAreaChk.Checked = value;
            }
        }

        protected bool DisplayMonitoringLink
        {
            get
            {
                EnsureChildControls();

                return displayMonitoringLinkChk.Checked;
            }

            set
            {
                EnsureChildControls();

                displayMonitoringLinkChk.Checked = value;
            }
        }
            

        /// <summary>
        /// Reads and writes pass straight through to the user control's MonitoringPageUrls; the
        /// editor keeps no dictionary of its own.
        /// </summary>
        protected Dictionary<Guid, string> MonitoringPagesUrl
        {
            get
            {
                EnsureChildControls();

                return monitoringPagesUrl.MonitoringPageUrls;
            }

            set
            {
                EnsureChildControls();

                monitoringPagesUrl.MonitoringPageUrls = value;
            }
        }

        protected override string Service
        {
            get
            {
                return ServicePath + "ProcessInstancesService.svc/GetColumns";
            }
        }

        /// <summary>
        /// Wraps the pair in literal double quotes, so a selected workspace yields the text
        /// workflowSpaceId= followed by its Guid in the default hyphenated form, with the quotes
        /// included.
        /// </summary>
        protected override string ServiceData
        {
            get
            {
                return @"""workflowSpaceId=" + Workspace + @""""; 
            }
        }

        #endregion

        protected override void CreateChildControls()
        {
            base.CreateChildControls();            

            CreateBooleanEditorPart(
                "DisplayQuickSearchArea",
                RsManager.GetString("DisplaySearch"),
                out displayQuickSearchAreaChk);

            CreateBooleanEditorPart(
                "ExpandQuickSearchArea",
                RsManager.GetString("ShowSearchCollapse"),
                out expandQuickSearchAreaChk);
                       

            CreateBooleanEditorPart(
                "DisplayMonitoringLink",
                RsManager.GetString("DisplayMonitoring"),
                out displayMonitoringLinkChk);

            CreateTextEditorPart(
                "DefaultMonitoringPageUrl",
                RsManager.GetString("MonitoringUrl"),
                out monitoringPageUrlTextBox);
                        

            CreateDropDownListEditorPart(
                "WorkflowSpace",
                RsManager.GetString("WorkflowSpace"),
                true,
                out workspacesDropDownList);

            // Added before the engine's workspaces, so the blank choice sits at index 0 with
            // Guid.Empty as its value. The Workspace getter and setter rely on this entry when no
            // workspace is chosen.
            workspacesDropDownList.Items.Add(new ListItem(string.Empty, Guid.Empty.ToString()));
           
            workspacesDropDownList.SelectedIndexChanged += OnworkspacesSelectedIndexChanged;
            // AutoPostBack makes a selection change post back immediately, so
            // OnworkspacesSelectedIndexChanged runs without any other submit.
            workspacesDropDownList.AutoPostBack = true;

            foreach (WorkflowSpace workspace in Engine.GetService<IWorkflowDefinitionService>().WorkflowSpaces)
            {
                workspacesDropDownList.Items.Add(new ListItem(workspace.Alias, workspace.Id.ToString()));
            }

            // The template path is built from the web part's ControlTemplatesUrl. The cast uses
            // as, so a loaded control of another type leaves the field null.
            monitoringPagesUrl = this.Page.LoadControl(BaseWebPart<ProcessInstancesGridControl>.ControlTemplatesUrl + "MonitoringPagesUrl.ascx") as MonitoringPagesUrl;

            CreateControlEditorPart(monitoringPagesUrl, RsManager.GetString("MonitoringPagesUrls"), null, false);
        }

        /// <summary>
        /// Runs on the postback that AutoPostBack triggers, after the drop-down has taken the new
        /// selection, so Workspace and ServiceData already reflect it. The fixed key refreshcolumns
        /// lets ScriptManager keep one block of this type and key per request.
        /// </summary>
        protected void OnworkspacesSelectedIndexChanged(object sender, EventArgs e)
        {
            ScriptManager.RegisterClientScriptBlock(UpdatePanel, typeof(Control), "refreshcolumns", BuildColumnTableJS(), true);
        }

        public override bool ApplyChanges()
        {
            // EnsureChildControls must come first, because SaveData is called on
            // monitoringPagesUrl, which exists only after CreateChildControls.
            EnsureChildControls();
            // SaveData runs before base.ApplyChanges, so it happens even when the base rejects the
            // changes and this method returns false.
            monitoringPagesUrl.SaveData();
            
            // The web part is written only when the base accepts its own settings and
            // WebPartToEdit is a ProcessInstances. If either check fails, the method returns false
            // and none of these six values are copied.
            if (base.ApplyChanges())
            {
                ProcessInstances processInstances = WebPartToEdit as ProcessInstances;

                if (processInstances != null)
                {
                    processInstances.DefaultMonitoringPageUrl = DefaultMonitoringPageUrl;
                    processInstances.Workspace = Workspace;
                    processInstances.DisplayQuickSearchArea = DisplayQuickSearchArea;
                    processInstances.ExpandQuickSearchArea = ExpandQuickSearchArea;
                    processInstances.DisplayMonitoringLink = DisplayMonitoringLink;                    
                    processInstances.MonitoringPagesUrls = MonitoringPagesUrl;

                    return true;
                }
            }

            return false;
        }

        public override void SyncChanges()
        {
            // Base settings are synced first. Then each web part value is pushed into its control
            // through the properties, which call EnsureChildControls themselves.
            base.SyncChanges();

            ProcessInstances processInstances = WebPartToEdit as ProcessInstances;

            if (processInstances != null)
            {
                DefaultMonitoringPageUrl = processInstances.DefaultMonitoringPageUrl;
                Workspace = processInstances.Workspace;
                DisplayQuickSearchArea = processInstances.DisplayQuickSearchArea;
                ExpandQuickSearchArea = processInstances.ExpandQuickSearchArea;
                DisplayMonitoringLink = processInstances.DisplayMonitoringLink;
                MonitoringPagesUrl = processInstances.MonitoringPagesUrls;
            }
        }
    }
}
