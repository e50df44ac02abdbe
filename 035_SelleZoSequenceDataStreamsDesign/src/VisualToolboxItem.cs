/*
 * A toolbox entry built from a component type. The constructor reads the type's Category,
 * DisplayName, Description and ToolboxBitmap attributes and fills the base ToolboxItem from them,
 * and the IToolboxItem members expose those base values.
 */
using SelleZo.Sequence.Design.Web.UI.Shell;
using SelleZo.Sequence.Utility;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;

namespace SelleZo.Sequence.DataStreams.Design
{
	[Serializable]
	public class VisualToolboxItem : ToolboxItem, IToolboxItem
	{
		private string toolId;
		/// <summary>
		/// Stays null when the type carries no CategoryAttribute.
		/// </summary>
		private string category;

		public VisualToolboxItem(Type type, string toolId)
			: base(type)
		{
			this.toolId = toolId;

			CategoryAttribute categoryAttribute = AttributeUtil.GetAttribute<CategoryAttribute>(type);
			if (categoryAttribute != null)
			{
				this.category = categoryAttribute.Category;
			}
			DisplayNameAttribute displayNameAttribute = AttributeUtil.GetAttribute<DisplayNameAttribute>(type);

			if (displayNameAttribute != null)
			{
				// The attribute text is used as a resource name, and the name shown is whatever
				// the lookup returns for it, not the attribute text itself; the description below
				// works the same way.
				this.DisplayName = Rs.ResourceManager.GetString(displayNameAttribute.DisplayName);
			}
			DescriptionAttribute descriptionAttribute = AttributeUtil.GetAttribute<DescriptionAttribute>(type);

			if (descriptionAttribute != null)
			{
				this.Description = Rs.ResourceManager.GetString(descriptionAttribute.Description);
			}
			ToolboxBitmapAttribute toolboxBitmapAttribute = AttributeUtil.GetAttribute<ToolboxBitmapAttribute>(type);

			if (toolboxBitmapAttribute != null)
			{
				// GetImage with true asks for the large image; the as-cast leaves Bitmap null if
				// the image is not a Bitmap.
				this.Bitmap = toolboxBitmapAttribute.GetImage(type, true) as Bitmap;
			}
		}

		public string ToolId
		{
			get { return this.toolId; }
		}

		public string Category
		{
			get { return this.category; }
		}

		#region IToolboxItem Members

		string IToolboxItem.DisplayName
		{
			get { return DisplayName; }
		}

		string IToolboxItem.Description
		{
			get { return Description; }
		}

		Bitmap IToolboxItem.Bitmap
		{
			get { return Bitmap; }
		}

		#endregion
	}
}
