/*
 * Base of the formatter types. It adds a skin id defaulting to "Default" and an advanced format
 * string with no default, both kept under string keys through the inherited Get and Set.
 */
using System;
using SelleZo.Sequence.DataStreams.ComponentModel;

namespace SelleZo.Sequence.DataStreams
{
	[Serializable]
	public abstract class VisualFormatter : DataStreamElement
	{
		protected VisualFormatter()
			: base()
		{ }

		public string SkinId
		{
			get { return Get("SkinId", "Default"); }
			set { Set("SkinId", value); }
		}

		public string AdvancedFormat
		{
			get { return Get<string>("AdvancedFormat"); }
			set { Set("AdvancedFormat", value); }
		}
	}
}
