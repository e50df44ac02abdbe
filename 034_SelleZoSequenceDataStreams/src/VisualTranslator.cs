/*
 * Base of the translator types. SupportsDrillDown is virtual, and DrillDownOptions comes from the
 * inherited GetOrCreate with no setter.
 */
using System;
using SelleZo.Sequence.DataStreams.ComponentModel;

namespace SelleZo.Sequence.DataStreams
{
	[Serializable]
	public abstract class VisualTranslator : DataStreamElement
	{
		public virtual bool SupportsDrillDown
		{
			get { return true; }
			set { }
		}

		protected VisualTranslator()
			: base()
		{ }

		public DrillDownOptions DrillDownOptions
		{
			get { return GetOrCreate<DrillDownOptions>("DrillDownOptions"); }
		}
	}
}
