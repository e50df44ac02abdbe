/*
 * Help service that accepts every call and does nothing: context attributes are not stored and no
 * help is shown.
 */
using System.ComponentModel.Design;

namespace SelleZo.Sequence.Forms.Design.Services
{
	internal sealed class HelpService : IHelpService
	{
		#region IHelpService Members

		void IHelpService.AddContextAttribute(string name, string value, HelpKeywordType keywordType)
		{ }

		void IHelpService.ClearContextAttributes()
		{ }

		/// <summary>
		/// Returns this same instance as the local context, so there is no separate context to
		/// remove.
		/// </summary>
		IHelpService IHelpService.CreateLocalContext(HelpContextType contextType)
		{
			return this;
		}

		void IHelpService.RemoveContextAttribute(string name, string value)
		{ }

		void IHelpService.RemoveLocalContext(IHelpService localContext)
		{ }

		void IHelpService.ShowHelpFromKeyword(string helpKeyword)
		{ }

		void IHelpService.ShowHelpFromUrl(string helpUrl)
		{ }

		#endregion
	}
}
