using System.ComponentModel;
using System.Web.UI;

namespace SelleZo.Sequence.Forms.Design.UIGeneration
{
	/// <summary>
	/// Holds only names. Each name is registered on a placeholder control so that the container
	/// rejects duplicates.
	/// </summary>
	public sealed class UIGenerationNamingContainer
	{
		private IContainer container;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="UIGenerationNamingContainer"/> class.
		/// </summary>
		public UIGenerationNamingContainer()
		{
			container = new Container();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="UIGenerationNamingContainer"/> class.
		/// </summary>
		/// <param name="container">The container.</param>
		public UIGenerationNamingContainer(IContainer container)
		{
			// Copies the site names into a private container, so adding names here never changes
			// the source container.
			this.container = new Container();

			foreach (IComponent item in container.Components)
			{
				// Unsited components have no name and are skipped.
				if (item.Site != null)
				{
					// We need to retain the abstract names in this container, so we'll create dummy controls
					// and register them with this container using the component's site name
					this.container.Add(new Control(), item.Site.Name);
				}
			}
		}

		#region Internal

		internal ComponentCollection Components
		{
			get { return container.Components; }

		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Adds the specified name to the container.
		/// </summary>
		/// <param name="name">The name.</param>
		public void Add(string name)
		{
			// Container.Add throws if the name is already taken.
			container.Add(new Control(), name);
		}

		#endregion
	}
}
