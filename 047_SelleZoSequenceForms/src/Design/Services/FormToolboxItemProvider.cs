/*
 * Reads toolbox categories and items from an XML file whose root holds Category elements with
 * Control or HtmlFragment children. The file is loaded once, on first use of Categories or Items,
 * from the path MapPath returns; the hosted subclass maps a virtual path through the web hosting
 * environment. Items builds toolbox items from element attributes, resolving types by name and
 * loading bitmaps with a transparent background.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;

using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Schema;

using SelleZo.Sequence.Design.Web.UI.Shell;

namespace SelleZo.Sequence.Forms.Design.Services
{
	internal class FormToolboxItemProvider : IToolboxItemProvider
	{
		private string virtualPath;
		private XElement document;
		private object lockObj = new object();

		public FormToolboxItemProvider(string virtualPath)
		{
			this.virtualPath = virtualPath;
		}

		public IEnumerable<string> Categories
		{
			get
			{
				EnsureDocument();

				return (
					from x in document.Elements("Category")
					select (string)x.Attribute("Name")).ToArray();
			}
		}

		public IEnumerable<IToolboxItem> Items
		{
			get
			{
				EnsureDocument();

				// Ids run across all categories in document order, starting at 1 on each
				// enumeration; two controls in the first category and one in the second get "1",
				// "2", "3".
				var lastToolboxItemId = 0;

				foreach (var category in document.Elements("Category"))
				{
					var categoryName = (string)category.Attribute("Name");

					foreach (var element in category.Elements())
					{
						// A child element other than Control or HtmlFragment still uses up an id
						// and is yielded as null.
						IToolboxItem item = null;
						string id = (++lastToolboxItemId).ToString(CultureInfo.InvariantCulture);

						switch (element.Name.LocalName)
						{
							case "Control":
								item = new ControlToolboxItem(
									id,
									(string)element.Attribute("DisplayName"),
									GetTypeFromAttribute(element.Attribute("Type")),
									GetBitmapFromAttribute(element.Attribute("BitmapPath")),
									categoryName);
								break;
							case "HtmlFragment":
								item = new HtmlFragmentToolboxItem(
									id,
									(string)element.Attribute("DisplayName"),
									(string)element.Attribute("Description"),
									element.Value,
									categoryName,
									GetTypeFromAttribute(element.Attribute("BaseControlType")),
									GetBitmapFromAttribute(element.Attribute("BitmapPath")));
								break;
						}

						yield return item;
					}
				}
			}
		}

		protected virtual string MapPath(string virtualPath)
		{
			return this.virtualPath;
		}

		/// <summary>
		/// Checks again inside the lock so concurrent first callers load the file only once.
		/// </summary>
		private void EnsureDocument()
		{
			if (document == null)
			{
				lock (lockObj)
				{
					if (document == null)
					{
						document = XElement.Load(MapPath(virtualPath));
					}
				}
			}
		}

		/// <summary>
		/// A missing or empty path, a failed load, or an image that is not a Bitmap all give null.
		/// </summary>
		private Bitmap GetBitmapFromAttribute(XAttribute bitmapPathAttr)
		{
			var bitmapPath = (string)bitmapPathAttr;

			if (!string.IsNullOrEmpty(bitmapPath))
			{
				try
				{
					var bitmap = Image.FromFile(MapPath(bitmapPath)) as Bitmap;
					if (bitmap != null)
					{
						MakeBackgroundAlphaZero(bitmap);
					}

					return bitmap;
				}
				catch
				{ }
			}

			return null;
		}

		private static Type GetTypeFromAttribute(XAttribute typeAttr)
		{
			Type result = null;

			if (typeAttr != null)
			{
				try
				{
					result = Type.GetType((string)typeAttr);
				}
				catch
				{ }
			}

			return result;
		}

		/// <summary>
		/// Saves the bottom-left pixel's color, calls MakeTransparent, then writes that color back
		/// to the same pixel with alpha 0.
		/// </summary>
		private static void MakeBackgroundAlphaZero(Bitmap bitmap)
		{
			var backgroundColor = bitmap.GetPixel(0, bitmap.Height - 1);
			bitmap.MakeTransparent();
			var transparentColor = Color.FromArgb(0, backgroundColor);
			bitmap.SetPixel(0, bitmap.Height - 1, transparentColor);
		}
	}

	internal class HttpHostedFormToolboxItemProvider : FormToolboxItemProvider
	{
		public HttpHostedFormToolboxItemProvider(string virtualPath)
			: base(virtualPath)
		{}

		protected override string MapPath(string virtualPath)
		{
			return System.Web.Hosting.HostingEnvironment.MapPath(virtualPath);
		}
	}
}
