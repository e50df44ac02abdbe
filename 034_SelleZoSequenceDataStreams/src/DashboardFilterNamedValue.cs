/*
 * A data stream element carrying a single Name, marked with the Required attribute.
 */
using System;
using SelleZo.Sequence.ComponentModel;

namespace SelleZo.Sequence.DataStreams
{
	[Serializable]
	public sealed class DashboardFilterNamedValue : DataStreamElement
	{
		[Required]
		public string Name 
		{
			get { return Get<string>("Name"); }
			set { Set<string>("Name", value); }
		}
	}
}
