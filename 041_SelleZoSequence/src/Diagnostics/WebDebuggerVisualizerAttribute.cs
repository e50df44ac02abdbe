using System;

namespace SelleZo.Sequence.Diagnostics
{
	/// <summary>
	/// Names (by assembly-qualified type name) the web debugger visualizer that shows instances of
	/// the type it is applied to.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = true)]
	public sealed class WebDebuggerVisualizerAttribute : Attribute
	{
		public WebDebuggerVisualizerAttribute(string visualizerTypeName)
		{
			this.VisualizerTypeName = visualizerTypeName;
		}

		public string VisualizerTypeName { get; private set; }

		public string Description { get; set; }
	}
}
