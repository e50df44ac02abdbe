using System.Diagnostics.CodeAnalysis;

namespace SelleZo.Sequence.Messaging
{
	public enum MessageLocalizationMode : byte
	{
		/// <summary>
		/// Uses the localization mode specified in the message
		/// </summary>
		Default = 0,
		
		/// <summary>
		/// Uses the localization mode specified in the workflow
		/// </summary>
		Inherited,
		
		/// <summary>
		/// Applies personalization based on recipient's language
		/// </summary>
		Recipient
	}
}
