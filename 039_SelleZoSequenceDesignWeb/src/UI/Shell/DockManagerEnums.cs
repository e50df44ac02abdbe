/*
 * Enumerations for tool window dock positions, frame window layouts and an internal window render
 * mode.
 */
using System;

namespace SelleZo.Sequence.Design.Web.UI.Shell
{
	public enum ToolWindowDockStyle
	{
		None,
		Top,
		Bottom,
		Left,
		Right,
		Fill
	}

	[Serializable]
	public enum FrameWindowType
	{
		Docked,
		Horizontal,
		Vertical
	}

	enum WindowRenderMode
	{
		None,
		Frame,
		Content		
	}
}
