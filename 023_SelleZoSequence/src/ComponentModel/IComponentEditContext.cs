using System;
using System.ComponentModel;
using SelleZo.Sequence.Configuration;
using SelleZo.Sequence.Design;

namespace SelleZo.Sequence.ComponentModel
{
	/// <summary>
	/// Encapsulates a methods for committing changes of an object that supports transaction-irrelevant changing.
	/// </summary>
	public interface IComponentEditContext : IDisposable
	{
		/// <summary>
		///  Return the instance of component in workflow's half-committed state
		/// </summary>
		object Component { get; }

		/// <summary>
		///  Additional information related to changes commit process
		/// </summary>
		ComponentSubmitChangesOptions SubmitChangesOptions { get; }

		/// <summary>
		///  Indicates whether the component has changed since the last commit
		/// </summary>
		bool HasChanges { get; }

		/// <summary>
		///  Indicates whether object instance is disposing
		/// </summary>
		event EventHandler Disposing;

		/// <summary>
		///  Request to commit all changes of component in the current context
		/// </summary>
		void SubmitChanges();
	}

	/// <summary>
	/// Internal: it creates the license context used by the component model.
	/// </summary>
	internal interface ILicenseProvider
	{
		LicenseContext CreateContext();
	}
}
