using System;

namespace SelleZo.Sequence.Utility
{
	/// <summary>
	/// 039's message of an exception for the user, as the other parts' ThrowUtil.GetExceptionMessage
	/// gives it; called as an extension (by the WCF consumer editor).
	/// </summary>
	internal static class ExceptionExtensions
	{
		/// <summary>
		/// Joins the messages down the inner-exception chain: "outer --&gt; inner --&gt; root".
		/// </summary>
		internal static string GetExceptionMessage(this Exception e)
		{
			if (e.InnerException != null)
				return e.Message + " --> " + GetExceptionMessage(e.InnerException);
			return e.Message;
		}
	}
}
