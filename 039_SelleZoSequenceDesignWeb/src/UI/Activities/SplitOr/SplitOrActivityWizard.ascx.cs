/*
 * Wizard view for the SplitOr activity. It exposes the WizardForm declared in markup as the wizard
 * and reports page 1 as the details page. It reaches the edited activity through the host, and
 * reaches the ConditionsList control on that page by its control id.
 */
using System.Diagnostics.CodeAnalysis;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Design.Activities;
using SelleZo.Sequence.Design.Web.UI.Activities.SplitConditions;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Web.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.Activities.SplitOr
{
	/// <summary>
    /// Represents a view that adds support for the activity wizard to the SplitOr activity.
	/// </summary>
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    public class SplitOrActivityWizard : ActivityWizardView
	{
		#region Consts

		/// <summary>
		/// Index of the wizard page that holds the ConditionsList control. Both DetailsPageIndex
		/// and the ConditionsList property read it, so moving that page in the markup means
		/// changing this value.
		/// </summary>
		private const int ConditionsListPageIndex = 1;

		#endregion Consts

		#region BaseView Overrides

		#region Wizard Property

		/// <summary>
		/// <see cref="ActivityWizardView.Wizard"/>
		/// </summary>
		public override WizardForm Wizard
		{
			get { return WizardForm; }
		}

		#endregion Wizard Property

		#endregion BaseView Overrides

		#region Protected override Properties

		/// <summary>
		/// <see cref="ActivityWizardView.DetailsPageIndex"/>
		/// </summary>
		protected override int DetailsPageIndex
		{
			get
			{
				return ConditionsListPageIndex;
			}
		}

		#endregion Protected override Properties

		#region Protected Properties

		#region Activity Property

		private SelleZo.Sequence.Activities.SplitOrActivity Activity
		{
			get
			{
                // The host's element must be a SplitOrActivity, or the cast throws
                // InvalidCastException.
                return (SelleZo.Sequence.Activities.SplitOrActivity)this.Host.WorkflowElement;
			}
		}

		#endregion Activity Property

		#region ConditionsList Property

		private ConditionsList ConditionsList
		{
			get
			{
				// Searches only the page at ConditionsListPageIndex, by the control id
				// "ConditionsList". The result is null-typed if the page template lacks that id.
				return WizardForm.WizardPages[ConditionsListPageIndex].FindControl<ConditionsList>("ConditionsList");
			}
		}
		#endregion ConditionsList Property

		#endregion Protected Properties

		#region Controls

		/// <summary>
		/// <see cref="WizardForm"/>
		/// </summary>
		protected WizardForm WizardForm;
		/// <summary>
		/// <see cref="WizardTemplatedPage"/>
		/// </summary>
		protected WizardTemplatedPage ActivityDetailsPage;

		/// <summary>
		/// <see cref="WizardTemplatedPage"/>
		/// </summary>
		protected WizardTemplatedPage GridSettingsPage;

		#endregion Controls
	}

}
