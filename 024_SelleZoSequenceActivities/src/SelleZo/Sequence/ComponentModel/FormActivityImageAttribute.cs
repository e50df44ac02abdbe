using System;
using SelleZo.Sequence.Activities;

namespace SelleZo.Sequence.ComponentModel
{
	/// <summary>
	/// Specifies the image for a <see cref="FormActivity"/>: a form activity that shows other form
	/// activities as tabs gets the multi-form image.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
	public class FormActivityImageAttribute : ActivityImageAttribute
	{
		private readonly string multiFormImageFileName;

		public FormActivityImageAttribute(string imageFileName, string multiFormImageFileName)
			: base(imageFileName)
		{
			this.multiFormImageFileName = multiFormImageFileName;
		}

		public string MultiFormImageFileName
		{
			get { return multiFormImageFileName; }
		}

		public override string GetImage(Activity activity)
		{
			var formActivity = activity as FormActivity;
			return formActivity != null && formActivity.Tabs.Count > 0 ? MultiFormImageFileName : ImageFileName;
		}
	}
}
