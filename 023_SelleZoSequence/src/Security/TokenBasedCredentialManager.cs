using SelleZo.Sequence.Security.Utility;
using System.Threading.Tasks;

namespace SelleZo.Sequence.Security
{
	/// <summary>
	/// Base class for token based credential managers
	/// </summary>
	/// <typeparam name="TCofigurable">The type of the configurable.</typeparam>
	public abstract class TokenBasedCredentialManager<TCofigurable> : ICredentialManager<TCofigurable> where TCofigurable : class
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="TokenBasedCredentialManager&lt;TCofigurable&gt;"/> class.
		/// </summary>
		/// <param name="credential">The token based credential.</param>
		/// <exception cref="System.ArgumentNullException">credential</exception>
		protected TokenBasedCredentialManager(ITokenBasedCredential credential)
		{
			// Throws ArgumentNullException when credential is null, so derived classes can rely on
			// Credential being set.
			Guard.ArgumentNotNull(nameof(credential), credential);

			this.Credential = credential;
		}

		/// <summary>
		/// Gets the token based credential.
		/// </summary>
		protected ITokenBasedCredential Credential { get; private set; }

		/// <summary>
		/// Configures the specified configurable.
		/// </summary>
		/// <param name="configurable">The configurable.</param>
		public abstract void Configure(TCofigurable configurable);

		/// <summary>
		/// Configures the specified configurable.
		/// </summary>
		/// <param name="configurable">The configurable.</param>
		/// <returns>
		/// An awaitable.
		/// </returns>
		public abstract Task ConfigureAsync(TCofigurable configurable);
	}
}
