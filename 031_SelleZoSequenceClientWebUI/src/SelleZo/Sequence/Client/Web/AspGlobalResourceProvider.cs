using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Client.Web
{
	/// <summary>
	/// The texts of the engine's global resources (the resource manager its
	/// IResourceManagerProvider serves), in the current UI culture.
	/// </summary>
	public sealed class AspGlobalResourceProvider : IGlobalResourceProvider
	{
		private static readonly AspGlobalResourceProvider instance = new AspGlobalResourceProvider();

		private AspGlobalResourceProvider()
		{
		}

		public static AspGlobalResourceProvider Instance
		{
			get { return instance; }
		}

		/// <summary>
		/// Null when the resources have no such text.
		/// </summary>
		public string GetResourceString(string name)
		{
			return WorkflowRuntime.Engine.GetService<IResourceManagerProvider>().GetGlobalResourceManager().GetString(name);
		}
	}
}
