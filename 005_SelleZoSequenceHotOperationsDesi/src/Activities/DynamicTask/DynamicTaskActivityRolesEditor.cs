/*
 * Lets a designer pick organization roles for a Dynamic Task activity from two list boxes and
 * writes the picked role names back to the activity. On the first pre-render it loads every
 * organization role, sorted by title, into the available list and copies into the selected list
 * those whose RoleName appears in the activity's Roles. SaveTo later reads the selected list's
 * item values, and writes nothing unless that first load has run.
 */
using System;
using System.Linq;
using System.Web.UI.WebControls;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Obs;
using SelleZo.Sequence.HotOperations.Activities;

namespace SelleZo.Sequence.HotOperations.Design.Web.UI.Activities.DynamicTask
{
	public class DynamicTaskActivityRolesEditor : ActivityDesignerView
	{
		#region User Interface

		protected Label RoleAssignmentLabel;
		protected RadListBox AvailableRolesListBox;
		protected RadListBox SelectedRolesListBox;

		#endregion

		#region Private Properties

		/// <summary>
		/// Gets editing activity.
		/// </summary>
		protected DynamicTaskActivity Activity
		{
			get
			{
				return (DynamicTaskActivity)Host.WorkflowElement;
			}
		}

		#endregion

		#region User Control Model
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			if (!Initialized)
			{
				var availableRoles = GetService<IObsService>().GetOrganizationRoles().OrderBy(or => or.RoleTitle);

				AvailableRolesListBox.DataSource = availableRoles;
				AvailableRolesListBox.DataBind();

				// The join keeps the title order of availableRoles. Names in Roles with no
				// matching organization role are dropped, and a name repeated in Roles adds its
				// item more than once.
				var selectedRoles =
					from r in availableRoles
					join rr in Roles
						on r.RoleName equals rr
					select r;

				foreach (var item in selectedRoles)
				{
					SelectedRolesListBox.Items.Add(new RadListBoxItem(item.RoleTitle, item.RoleName));
				}

				Initialized = true;
			}
		}

		#endregion

		#region Public Methods
		public override void SaveTo(Activity workflowElement)
		{
			var activity = workflowElement as DynamicTaskActivity;

			if (Initialized && activity != null)
			{
				var roles = new System.Collections.Generic.List<string>();

				foreach (RadListBoxItem item in SelectedRolesListBox.Items)
				{
					roles.Add(item.Value);
				}

				// Item values hold RoleName, so the activity stores role names in list order; an
				// empty selected list stores an empty array.
				activity.Roles = roles.ToArray();
			}
		}
		#endregion

		#region Private Properties

		/// <summary>
		/// Gets roles.
		/// </summary>
		protected string[] Roles
		{
			get
			{
				// A null Roles on the activity reads as empty, so the join in OnPreRender simply
				// finds no matches.
				return Activity.Roles ?? new string[]
				{
				};
			}
		}
		#endregion
	}
}
