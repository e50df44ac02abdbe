/*
 * Small contracts for workflow elements: a name, collection changing and changed events, a Guid
 * identity and conversion to one, plus the change actions and the handler delegate.
 */
using System;

namespace SelleZo.Sequence
{
	public interface INamedWorkflowElement
	{
		string Name { get; }
	}

	public interface INotifyWorkflowElementCollectionChanged
	{
		event WorkflowElementCollectionChangeEventHandler CollectionChanged;
	}

	public interface INotifyWorkflowElementCollectionChanging
	{
		event WorkflowElementCollectionChangeEventHandler CollectionChanging;
	}

	public interface ISystemDefinitionObject
	{
		Guid Id { get; }
	}

	public interface ISystemDefinitionObjectConverter
	{
		ISystemDefinitionObject ToSystemDefinitionObject();
	}

	public enum WorkflowElementCollectionChangeAction
	{
		/// <summary>
		/// Add is 0, so it is the value of an unset action.
		/// </summary>
		Add,
		Remove,
		Replace
	}

	public delegate void WorkflowElementCollectionChangeEventHandler(object sender, WorkflowElementCollectionChangeEventArgs e);
}
