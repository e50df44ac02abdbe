namespace SelleZo.Sequence.Activities
{
	/// <summary>
	/// Type names of the debugger's type description providers (the debugger assembly is given by
	/// name only).
	/// </summary>
	internal static class WmlNames
	{
		internal const string DynMethodActivityDebuggingTypeDescriptionProvider = "SelleZo.Sequence.Diagnostics.ComponentModel.DynamicMethodActivityDebuggingTypeDescriptionProvider, SelleZo.Sequence.Debugger, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
	}
}
