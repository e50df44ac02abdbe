using System;
using System.ComponentModel;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.DataStreams.ComponentModel;

namespace SelleZo.Sequence.DataStreams
{
    /// <summary>
    /// Represents a not restricted visual formatter.
    /// </summary>
	[Serializable]
    [Designer("SelleZo.Sequence.DataStreams.Design.Web.Visuals.StandardVisualFormatterDesigner, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(IWebDesigner))]
    public sealed class StandardVisualFormatter : VisualFormatter
    {
    }
}
