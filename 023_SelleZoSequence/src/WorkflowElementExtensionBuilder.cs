using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence
{
	/// <summary>
	/// Enables the creation of extensions.
	/// </summary>
	/// <typeparam name="T">The type of the extensions owner.</typeparam>
	public abstract class WorkflowElementExtensionBuilder<T>
		: IWorkflowElementExtensionBuilder
		where T : WorkflowElement, IExtensibleWorkflowElement
	{
		/// <summary>
		/// Creates a new workflow element extension.
		/// </summary>
		/// <param name="owner">The owner of the workflow element extension.</param>
		protected abstract IWorkflowElementExtension Build(T owner);

		/// <summary>
		/// Initializes a new instance of the <see cref="WorkflowElementExtensionBuilder&lt;T&gt;"/> class.
		/// </summary>
		protected WorkflowElementExtensionBuilder()
		{
		}

		/// <summary>
		/// Indicates whether the extension is buildable.
		/// </summary>
		/// <param name="owner">The owner of the workflow element extension.</param>
		/// <returns>True if the workflow element extension can be built.; false otherwise.</returns>
		protected virtual bool CanBuild(T owner)
		{
			// The default allows the extension to be built for every owner.
			return true;
		}

		bool IWorkflowElementExtensionBuilder.CanBuild(IExtensibleWorkflowElement owner)
		{
			// This cast throws if the owner is not of type T. The same holds for Build.
			return CanBuild((T)owner);
		}

		IWorkflowElementExtension IWorkflowElementExtensionBuilder.Build(IExtensibleWorkflowElement owner)
		{
			return Build((T)owner);
		}
	}
}
