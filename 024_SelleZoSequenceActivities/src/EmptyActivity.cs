/*
 * Declares an activity with no behavior of its own. It adds nothing beyond a parameterless
 * constructor, so whatever it does at run time comes from the base Activity. Its attributes only
 * register its display name, image, category, import setting and persistence mode.
 */
namespace SelleZo.Sequence.Activities {

	using SelleZo.Sequence;
	using SelleZo.Sequence.ComponentModel;

	#region EmptyActivity class

	/// <summary>
	/// Represents empty activity.
	/// </summary>
	[System.Serializable]
	[ActivityMetadataAttribute("{FBD51725-9583-4540-B56D-221BC957F93D}")]
	[RsDisplayName("CmEmptyActivityDisplayName")]
	[ActivityImageAttribute(@"Empty.png")]
	[RsDescription("CmEmptyActivityDescription")]
	[RsCategoryAttribute(@"CmServerSideSection")]
	[System.ComponentModel.TypeDescriptionProvider(typeof(ActivityTypeDescriptionProvider<EmptyActivity>))]
	[DeploymentActionsAttribute(CanBeSelectedForImport = true, DeploymentName = "Activity")]
	[ActivityExecutionPersistenceModeAttribute(ActivityExecutionPersistenceMode.All)]
	[System.Drawing.ToolboxBitmap(typeof(SelleZo.Sequence.Activities.EmptyActivity), "Toolbox.Bitmaps.EmptyActivity.bmp")]
	public sealed class EmptyActivity : SelleZo.Sequence.Activity, IFlowActivity {

        #region ctor

		public EmptyActivity() : base() { }

        #endregion

	}

	#endregion

}
