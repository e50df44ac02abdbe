using System;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.WindowsServices.BRS.BuiltinTherads
{
	/// <summary>
	/// Kept internal so only this assembly can ask whether the redirect job is enabled in the
	/// database.
	/// </summary>
	internal interface IRedirectorInternal
	{
		/// <summary>
		/// Checks whether redirection service is enabled in the DB.
		/// </summary>
		/// <param name="engine"></param>
		/// <returns></returns>
		bool CheckIfRedirectJobIsEnabled(IWorkflowEngine engine);
	}

	/// <summary>
	/// Redirector Advanced interface.
	/// </summary>
	public interface IRedirectorAdvanced
	{
		/// <summary>
		/// Gets value which indicates whether redirection service has started.
		/// </summary>
		Boolean Started { get; }

		/// <summary>
		/// Gets or sets custom LastRedirectAt date.
		/// </summary>
		DateTime LastRedirectDate { get; set; }

		/// <summary>
		/// Stops service.
		/// </summary>
		void Stop();

		/// <summary>
		/// Resumes service.
		/// </summary>
		void Resume();
	}
}
