using System;

namespace SelleZo.Sequence.ComponentModel
{
	/// <summary>
	/// Names the image file the designer shows for an activity type.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
	public class ActivityImageAttribute : Attribute
	{
		private readonly string imageFileName;

		public ActivityImageAttribute(string imageFileName)
		{
			this.imageFileName = imageFileName;
		}

		public string ImageFileName
		{
			get { return imageFileName; }
		}

		/// <summary>
		/// The image of the given activity; derived attributes may choose by its settings.
		/// </summary>
		public virtual string GetImage(Activity activity)
		{
			return ImageFileName;
		}
	}
}
