/*
 * Form settings elements. An abstract base sits on WorkflowElement, with a multiple-form variant
 * that stores PageSize, starting at 25, and a single-form variant that adds nothing.
 */
using System;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Resources;

namespace SelleZo.Sequence.Forms {
	[Serializable]
	public abstract class FormSettings : WorkflowElement {
		protected FormSettings() : base() { }
	}

	[Serializable]
	public class MultipleFormSettings : FormSettings
	{
		private const int defaultPageSize = 25;

		public MultipleFormSettings()
			: base()
		{
			this.PageSize = defaultPageSize;
		}
		
		public int PageSize {
			get { return Get<int>("PageSize"); }
			set { Set("PageSize", value); }
		}
	}

	[Serializable]
	public class SingleFormSettings : FormSettings {
		public SingleFormSettings()
			: base()
		{
		}
	}
}
