/*
 * Extension model for workflow elements: an element owns a collection of extensions, each attached
 * to and detached from an owner and offering a view; builders report through CanBuild whether
 * Build applies to an owner.
 */
using System.Collections.Generic;

namespace SelleZo.Sequence
{
	public interface IExtensibleWorkflowElement
	{
		IWorkflowElementExtensionCollection Extensions { get; }
	}

	public interface IWorkflowElementExtension
	{
		string Name { get; }
		void Attach(IExtensibleWorkflowElement owner);
		void Detach();
		object GetView();
	}

	public interface IWorkflowElementExtensionBuilder
	{
		bool CanBuild(IExtensibleWorkflowElement owner);
		IWorkflowElementExtension Build(IExtensibleWorkflowElement owner);
	}

	public interface IWorkflowElementExtensionCollection : ICollection<IWorkflowElementExtension>
	{
		/// <summary>
		/// Extensions can be looked up by type or by name, and FindAll returns every extension of
		/// type T.
		/// </summary>
		T Find<T>() where T : IWorkflowElementExtension;
		IWorkflowElementExtension Find(string name);
		IEnumerable<T> FindAll<T>() where T : IWorkflowElementExtension;
	}
}
