/*
 * Declares a sealed visual formatter that adds nothing to VisualFormatter and names, by an
 * assembly-qualified string, the web designer type for it.
 */
using System;
using System.ComponentModel;
using SelleZo.Sequence.ComponentModel;

namespace SelleZo.Sequence.DataStreams
{
	[Serializable]
	[Designer("SelleZo.Sequence.DataStreams.Design.Web.Visuals.CombinationVisualFormatterDesigner, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(IWebDesigner))]
	public sealed class CombinationVisualFormatter : VisualFormatter
	{
		public CombinationVisualFormatter() { }
	}
}
