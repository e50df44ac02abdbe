/*
 * Tabbed editor that hosts four child controls, one each for groups, users, group expressions and
 * user expressions, with a MultiView that follows the tab strip. Data requests and
 * runtime-argument requests from the children are forwarded unchanged through the editor's own
 * NeedDataSource and RetrieveRuntime events. Tab labels show counts that the children report each
 * time they bind. GetChanges, AcceptChanges, Validate and the custom validator all loop over the
 * same four children and skip any child whose RoleAssignments is still null.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Forms.Web.Security;
using SelleZo.Sequence.Forms.Web.UI;
using SelleZo.Sequence.Forms.Web.UI.Security;
using SelleZo.Sequence.Security.AccessControl;
using SelleZo.Sequence.Design.Web.UI.Expressions;

namespace SelleZo.Sequence.Design.Web.UI.Security
{
    public partial class RoleAssignmentsEditor : SequenceUserControl
	{
		#region Events

		/// <summary>
		/// Keys for the handler entries in the control's Events list; each event's add, remove and
		/// raise use the same key.
		/// </summary>
		private static readonly object NeedDataSourceEvent = new object();
		private static readonly object TabsPreRenderEvent = new object();
	    private static readonly object RetrieveRuntimeEvent = new object();

	    #endregion

		#region Properties

		public int SelectedTabIndex
		{
			get
			{
				return Tabs.SelectedIndex;
			}
		}

		/// <summary>
		/// Setting this value reaches the editor's panel and the group and user pickers, but not
		/// the two expression controls.
		/// </summary>
		public System.Boolean ChildrenAsTriggers
		{
			get
			{
				return this.updatePanel.ChildrenAsTriggers;
			}
			set
			{
				this.updatePanel.ChildrenAsTriggers = value;
				this.GroupPickerControl.ChildrenAsTriggers = value;
				this.UserPickerControl.ChildrenAsTriggers = value;
			}
		}

		public System.String ValidationGroup
		{
			get
			{
				return RoleAssignmentsCustomValidator.ValidationGroup;
			}
			set
			{
				RoleAssignmentsCustomValidator.ValidationGroup = value;
				RoleAssignmentsValidationSummary.ValidationGroup = value;
			}
		}

		/// <summary>
		/// Builds the full change list on each read, so it costs as much as calling GetChanges.
		/// </summary>
		public bool HasChanges
		{
			get
			{
				var roleAssignments = GetChanges();
				return roleAssignments.Count > 0;
			}
		}

		#endregion

		#region Event Handlers

		public event RoleAssignmentsNeedDataSourceEventHandler NeedDataSource
		{
			add { base.Events.AddHandler(NeedDataSourceEvent, value); }
			remove { base.Events.RemoveHandler(NeedDataSourceEvent, value); }
		}

		public event TabsPreRenderEventHandler TabsPreRender
		{
			add { base.Events.AddHandler(TabsPreRenderEvent, value); }
			remove { base.Events.RemoveHandler(TabsPreRenderEvent, value); }
		}

        public event EventHandler<RetrieveExpressionArgumentsEventArgs> RetrieveRuntime
		{
		    add { base.Events.AddHandler(RetrieveRuntimeEvent, value);}
		    remove { base.Events.RemoveHandler(RetrieveRuntimeEvent, value);}
		}

		protected void OnNeedDataSource(object sender, RoleAssignmentsNeedDataSourceEventArgs args)
		{
			var handler = (RoleAssignmentsNeedDataSourceEventHandler)base.Events[NeedDataSourceEvent];
			if (handler != null) handler(sender, args);
		}

		/// <summary>
		/// Hands all four tab items to the subscriber so it can adjust them before the first
		/// render.
		/// </summary>
		protected void OnTabsPreRender()
		{
			var handler = (TabsPreRenderEventHandler)base.Events[TabsPreRenderEvent];

			if (handler != null)
			{
				handler(this, new TabsPreRenderEventArgs(GroupsTab, UsersTab, GroupExpressionsTab, UserExpressionsTab));
			}
		}

		protected void OnRetrieveRuntime(object sender, RetrieveExpressionArgumentsEventArgs args)
		{
            var handler = (EventHandler<RetrieveExpressionArgumentsEventArgs>)base.Events[RetrieveRuntimeEvent];
			if (handler != null) handler(sender, args);
		}
        
        /// <summary>
        /// When leaving view 2 or 3, that view's expression validation group is checked first. If
        /// the page is not valid, the tab switch is cancelled.
        /// </summary>
        protected void Tabs_SelectedIndexChanging(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if(this.AssignmentsView.ActiveViewIndex == 2)
            {
                this.Page.Validate("GroupExpressionTextbox");
            }
            else if(this.AssignmentsView.ActiveViewIndex == 3)
            {
                this.Page.Validate("UserExpressionTextbox");
            }

            e.Cancel = !this.Page.IsValid;
        }

		protected void Tabs_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Tab index and view index are used interchangeably, so the tab order must match the
			// view order.
			this.AssignmentsView.ActiveViewIndex = this.Tabs.SelectedIndex;
		}

		protected void AssignmentPickerControl_NeedDataSource(object sender, RoleAssignmentsNeedDataSourceEventArgs args)
		{
			OnNeedDataSource(sender, args);
		}

	    protected void AssignmentPickerControl_RetrieveRuntime(object sender, RetrieveExpressionArgumentsEventArgs args)
	    {
	        OnRetrieveRuntime(sender, args);
	    }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // The tab hook runs only on the first request, not on postbacks.
            if (!this.IsPostBack)
            {
                this.OnTabsPreRender();
            }
        }

		/// <summary>
		/// Sets the tab text on the server and also queues an UpdateTabText startup script, then
		/// forces the panel to refresh. Example: 3 assignments gives "Groups (3)".
		/// </summary>
		protected void GroupPickerControl_RoleAssignmentsLoaded(object sender, RoleAssignmentsLoadedEventArgs e)
		{
			GroupsTab.Text = string.Format("Groups ({0})", e.NumberOfAssignments);
            ScriptManager.RegisterStartupScript(this, this.GetType(), "UpdateGroupTab", string.Format("UpdateTabText(\"{0}\", \"Groups ({1})\");", GroupsTab.ClientID, e.NumberOfAssignments), true);
            this.updatePanel.Update();
		}

		protected void UserPickerControl_RoleAssignmentsLoaded(object sender, RoleAssignmentsLoadedEventArgs e)
		{
			UsersTab.Text = string.Format("Users ({0})", e.NumberOfAssignments);
		    ScriptManager.RegisterStartupScript(this, this.GetType(), "UpdateUserTab", string.Format("UpdateTabText(\"{0}\", \"Users ({1})\");", UsersTab.ClientID, e.NumberOfAssignments), true);
		    this.updatePanel.Update();
		}

		protected void GroupExpressionsControl_RoleAssignmentsLoaded(object sender, RoleAssignmentsLoadedEventArgs e)
		{
			this.GroupExpressionsTab.Text = string.Format("Group Expressions ({0})", e.NumberOfAssignments);
            ScriptManager.RegisterStartupScript(this, this.GetType(), "UpdateGroupTab", string.Format("UpdateTabText(\"{0}\", \"Group Expressions ({1})\");", GroupExpressionsTab.ClientID, e.NumberOfAssignments), true);
            this.updatePanel.Update();
		}

		protected void UserExpressionsControl_RoleAssignmentsLoaded(object sender, RoleAssignmentsLoadedEventArgs e)
		{
			UserExpressionsTab.Text = string.Format("User Expressions ({0})", e.NumberOfAssignments);
		    ScriptManager.RegisterStartupScript(this, this.GetType(), "UpdateUserTab", string.Format("UpdateTabText(\"{0}\", \"User Expressions ({1})\");", UserExpressionsTab.ClientID, e.NumberOfAssignments), true);
		    this.updatePanel.Update();
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Children that have not loaded a collection add nothing, so an unvisited tab reports no
		/// changes.
		/// </summary>
		public List<RoleAssignmentData> GetChanges()
		{
			var changes = new List<RoleAssignmentData>();

			if (this.GroupPickerControl.RoleAssignments != null)
			{
				changes.AddRange(this.GroupPickerControl.GetChanges());
			}

			if (this.UserPickerControl.RoleAssignments != null)
			{
				changes.AddRange(this.UserPickerControl.GetChanges());
			}

			if (this.GroupExpressionsControl.RoleAssignments != null)
			{
				changes.AddRange(this.GroupExpressionsControl.GetChanges());
			}

			if (this.UserExpressionsControl.RoleAssignments != null)
			{
				changes.AddRange(this.UserExpressionsControl.GetChanges());
			}

			return changes;
		}

		public void AcceptChanges()
		{
			if (this.GroupPickerControl.RoleAssignments != null)
			{
				this.GroupPickerControl.AcceptChanges();
			}

			if (this.UserPickerControl.RoleAssignments != null)
			{
				UserPickerControl.AcceptChanges();
			}

			if (this.GroupExpressionsControl.RoleAssignments != null)
			{
				this.GroupExpressionsControl.AcceptChanges();
			}

			if (this.UserExpressionsControl.RoleAssignments != null)
			{
				this.UserExpressionsControl.AcceptChanges();
			}
		}

		public void Validate()
		{
			if (this.GroupPickerControl.RoleAssignments != null)
			{
				this.GroupPickerControl.Validate();
			}

			if (this.UserPickerControl.RoleAssignments != null)
			{
				this.UserPickerControl.Validate();
			}

			if (this.GroupExpressionsControl.RoleAssignments != null)
			{
				this.GroupExpressionsControl.Validate();
			}

			if (this.UserExpressionsControl.RoleAssignments != null)
			{
				this.UserExpressionsControl.Validate();
			}
		}

		#endregion

		/// <summary>
		/// EnsureItems is called on all four children before the null checks, so any collection it
		/// fills is included in the result.
		/// </summary>
		public List<RoleAssignmentData> GetRoleAssignments()
		{
			var roleAssigments = new List<RoleAssignmentData>();

			this.GroupPickerControl.EnsureItems();
			this.UserPickerControl.EnsureItems();
			this.GroupExpressionsControl.EnsureItems();
			this.UserExpressionsControl.EnsureItems();

			if (this.GroupPickerControl.RoleAssignments != null)
			{
				roleAssigments.AddRange(this.GroupPickerControl.RoleAssignments);
			}

			if (this.UserPickerControl.RoleAssignments != null)
			{
				roleAssigments.AddRange(this.UserPickerControl.RoleAssignments);
			}

			if (this.GroupExpressionsControl.RoleAssignments != null)
			{
				roleAssigments.AddRange(this.GroupExpressionsControl.RoleAssignments);
			}

			if (this.UserExpressionsControl.RoleAssignments != null)
			{
				roleAssigments.AddRange(this.UserExpressionsControl.RoleAssignments);
			}

			return roleAssigments;
		}

		/// <summary>
		/// The checks stop at the first collection that fails. Its message becomes the error text,
		/// joined with a newline only when both the group message and the other message are set.
		/// </summary>
		protected void RoleAssignmentsCustomValidator_ServerValidate(object source, ServerValidateEventArgs args)
		{
			if (!this.Page.IsCallback)
			{
				string groupErrorMessage = null, userMessage = null;
				args.IsValid = true;

				if ((this.GroupPickerControl.RoleAssignments != null && !this.GroupPickerControl.RoleAssignments.Validate(out groupErrorMessage)) ||
					    (this.UserPickerControl.RoleAssignments != null && !this.UserPickerControl.RoleAssignments.Validate(out userMessage)) ||
						(this.GroupExpressionsControl.RoleAssignments != null && !this.GroupExpressionsControl.RoleAssignments.Validate(out userMessage)) ||
					  (this.UserExpressionsControl.RoleAssignments != null && !this.UserExpressionsControl.RoleAssignments.Validate(out userMessage)))
				{
					args.IsValid = false;
						((CustomValidator)source).ErrorMessage = groupErrorMessage + ((groupErrorMessage != null) && (userMessage != null) ? "\n" : string.Empty) + userMessage;
				}
			}
		}
	}
}
