/*
 * Byte-backed, serializable drawing styles for diagram lines and links; each member's number comes
 * from its position, so reordering changes the number a name stands for.
 */
using System;
using System.ComponentModel;

namespace SelleZo.Sequence
{
	[Serializable]
	public enum WorkflowDiagramDrawStyle : byte
	{
		Solid,
		Dash,
		Dot,
		DashDot,
		DashDotDot,
		Transparent,
		InsideSolid
	}

	[Serializable]
	public enum WorkflowDiagramLinkStyle : byte
	{
		[Description("Polyline")]
		AfPolyline,
		[Description("Bezier curve")]
		AfBezier,
		/// <summary>
		/// After Polyline (0) and Bezier (1), link styles come in pairs by segment count n from 2
		/// to 7, vertical-first at 2(n-1) and horizontal-first one higher; for example AfVHV, with
		/// 3 segments, is 4, and the last, AfHVHVHVH, is 13.
		/// </summary>
		[Description("2 segments: vertical horizontal")]
		AfVH,
		[Description("2 segments: horizontal vertical ")]
		AfHV,
		[Description("3 segments : vertical horizontal vertical ")]
		AfVHV,
		[Description("3 segments : horizontal vertical horizontal ")]
		AfHVH,
		[Description("4 segments: vert horz vert horz")]
		AfVHVH,
		[Description("4 segments: horz vert horz vert")]
		AfHVHV,
		[Description("5 segments: vert horz vert horz vert ")]
		AfVHVHV,
		[Description("5 segments: horz vert horz vert horz ")]
		AfHVHVH,
		[Description("6 segments: vert horz vert horz vert horz ")]
		AfVHVHVH,
		[Description("6 segments: horz vert horz vert horz vert ")]
		AfHVHVHV,
		[Description("7 segments: vert horz vert horz vert horz vert ")]
		AfVHVHVHV,
		[Description("7 segments: horz vert horz vert horz vert horz ")]
		AfHVHVHVH
	}
}
