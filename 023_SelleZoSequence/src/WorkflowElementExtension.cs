using System;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence
{
	#region WorkflowElementExtension<T>

	/// <summary>
	/// Enables the adding of custom behavior and data to a <see cref="WorkflowElement"/>.
	/// </summary>
	/// <typeparam name="T">The type of the element owner.</typeparam>
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1005:AvoidExcessiveParametersOnGenericTypes")]
	public abstract class WorkflowElementExtension<T> : IWorkflowElementExtension
		where T : WorkflowElement, IExtensibleWorkflowElement
	{
		WorkflowElement propertyAccessor;
		WorkflowElementExtensionMetadata metadata;
		T owner;

		/// <summary>
		/// Initializes a new instance of the <see cref="WorkflowElementExtension&lt;T&gt;"/> class.
		/// </summary>
		protected WorkflowElementExtension()
		{ }

		#region IWorkflowElementExtension Members

		/// <summary>
		/// Gets the name of the workflow element extension.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public string Name
		{
			get
			{
				// The metadata and property accessor are resolved lazily on first use, because the
				// owner is only known once the extension has been attached.
				EnsureInitialized();
				return this.metadata.Name;
			}
		}
		
		/// <summary>
		/// Gets the current extension owner.
		/// </summary>
		protected T Owner
		{
			get { return this.owner; }
		}

		/// <summary>
		/// Called when the <see cref="IWorkflowElementExtension"/> is attached to the current owner.
		/// </summary>
		protected virtual void OnAttached()
		{ }

		/// <summary>
		/// Called when the <see cref="IWorkflowElementExtension"/> is detached from the current owner.
		/// </summary>
		protected virtual void OnDetached()
		{ }

		/// <summary>
		/// Retrieves the value for a given property.
		/// </summary>
		/// <typeparam name="U">The type of the property.</typeparam>
		/// <param name="propertyName">The name of the property.</param>
		/// <returns>The property value of the given property name.</returns>
		protected U Get<U>(string propertyName)
		{
			EnsureInitialized();
			return this.propertyAccessor.Get<U>(propertyName);
		}

		/// <summary>
		/// Retrieves the value for a given property or returns a default value.
		/// </summary>
		/// <typeparam name="U">The type of the property.</typeparam>
		/// <param name="propertyName">The name of the property.</param>
		/// <param name="defaultValue">The default value returned if the property value is not found.</param>
		/// <returns>The property value or the default value.</returns>
		protected U Get<U>(string propertyName, U defaultValue)
		{
			EnsureInitialized();
			return this.propertyAccessor.Get<U>(propertyName, defaultValue);
		}

		/// <summary>
		/// Retrieves a property value or creates a property value using the default constructor.
		/// </summary>
		/// <typeparam name="U">The property type, which is must be a reference type.</typeparam>
		/// <param name="propertyName">The name of the property.</param>
		/// <returns>The retrieved or default property value.</returns>
		protected U GetOrCreate<U>(string propertyName) where U : class
		{
			EnsureInitialized();
			return this.propertyAccessor.GetOrCreate<U>(propertyName);
		}

		/// <summary>
		/// Retrieves a property value or creates a property value using a specified creator delegate.
		/// </summary>
		/// <typeparam name="U">The property type, which is must be a reference type.</typeparam>
		/// <param name="propertyName">The name of the property.</param>
		/// <param name="creator">The method used to create a new default value, if needed.</param>
		/// <returns>The retrieved or default property value.</returns>
		protected U GetOrCreate<U>(string propertyName, Func<U> creator) where U : class
		{
			EnsureInitialized();
			return this.propertyAccessor.GetOrCreate<U>(propertyName, creator);
		}

		/// <summary>
		/// Retrieves the localized value for a given property.
		/// </summary>
		/// <typeparam name="U">The type of the property.</typeparam>
		/// <param name="propertyName">The name of the property.</param>
		/// <returns>The property value of the given property name for the current locale identifier.</returns>
		protected U GetLocalized<U>(string propertyName)
		{
			EnsureInitialized();
			return this.propertyAccessor.GetLocalized<U>(propertyName);
		}

		/// <summary>
		/// Sets the value for a specified property.
		/// </summary>
		/// <typeparam name="U">The type of the property.</typeparam>
		/// <param name="propertyName">The name of the property.</param>
		/// <param name="propertyValue">The property value.</param>
		protected void Set<U>(string propertyName, U propertyValue)
		{
			EnsureInitialized();
			this.propertyAccessor.Set(propertyName, propertyValue);
		}

		/// <summary>
		/// Gets the view avilable to the external world.
		/// </summary>
		protected virtual object GetView()
		{ return null; }

		void EnsureInitialized()
		{
			if (this.metadata == null)
			{
				this.metadata = WorkflowExtensionManager.GetExtensionMetadata(this);
				// A native extension stores its data straight on the owner, while any other
				// extension gets its own data element kept under the extension's accessor name.
				if (this is INativeWorkflowElementExtension)
				{
					this.propertyAccessor = this.owner;
				}
				else
				{
					this.propertyAccessor = this.owner.GetOrCreate<WorkflowElementExtensionData>(this.metadata.PropertyAccessorName);
					// This is done only when the owner has no parent, so a newly created data
					// element gets its parent link fixed up.
					if (this.owner.Parent == null)
					{
						this.owner.FixUpParentChildRelationship(metadata.PropertyAccessorName);
					}
				}
			}
		}

		void IWorkflowElementExtension.Attach(IExtensibleWorkflowElement owner)
		{
			// Throws an InvalidCastException if the owner is not of type T.
			this.owner = (T)owner;
			OnAttached();
		}

		void IWorkflowElementExtension.Detach()
		{
			OnDetached();
			// Resetting both fields makes the next access resolve them again against whatever
			// owner the extension then has.
			this.propertyAccessor = null;
			this.metadata = null;
		}

		object IWorkflowElementExtension.GetView()
		{
			return GetView();
		}

		#endregion
	}

	#endregion
}
