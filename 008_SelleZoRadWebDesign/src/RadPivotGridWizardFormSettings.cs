/*
 * Holds the paging and selection choices that wizard pages share through the form's
 * WizardSettings.
 */
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
	internal class RadPivotGridWizardFormSettings
	{
		public bool AllowMultiItemSelection { get; set; }
		
		public bool EnableSelection { get; set; }

		public bool EnablePaging { get; set; }

		public PivotGridPagerMode SelectedPagerMode { get; set; }

		public int PageSize { get; set; }
	}
}
