/*
 * A request parameter with no members of its own. ComponentController attaches
 * ContextRequestParameterBinding to it as its IParameterBinding controller.
 */
using System;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Configuration;
using SelleZo.Sequence.DataStreams.Configuration;
using SelleZo.Sequence.DataStreams.Runtime;

namespace SelleZo.Sequence.DataStreams
{
	[Serializable]
	[ComponentController(typeof(ContextRequestParameterBinding), typeof(IParameterBinding))]
	public class ContextRequestParameter : RequestParameter
	{
		public ContextRequestParameter() { }
	}
}
