using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading.Tasks;
using SelleZo.Sequence.Design.Services;
using SelleZo.Sequence.Design.Services.Providers;

namespace SystemDatabase
{
	/// <summary>
	/// The system database's stand-in: its store of designer options, kept in memory: the options each user saved for a
	/// designer page. Its "designers" setting ("page name=options service type", separated by ';')
	/// names the options service a page's designer starts from while the user has saved none.
	/// It is listed by name: "SystemDatabase.MemoryDesignerOptionDataProvider, SystemDatabase".
	/// </summary>
	internal sealed class MemoryDesignerOptionDataProvider : IDesignerOptionDataProvider
	{
		readonly Dictionary<string, string> designers = new Dictionary<string, string>();
		readonly Dictionary<string, DesignerOptionServiceBase> options = new Dictionary<string, DesignerOptionServiceBase>();

		public void Initialize(NameValueCollection config)
		{
			foreach (string entry in (config["designers"] ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
			{
				int separator = entry.IndexOf('=');
				designers[entry.Substring(0, separator)] = entry.Substring(separator + 1);
			}
		}

		public void UpdateDesignerOption(int userId, DesignerOptionServiceBase option)
		{
			lock (options)
				options[userId + "/" + option.PageName] = option;
		}

		public IAsyncResult UpdateDesignerOptionAsync(int userId, DesignerOptionServiceBase option)
		{
			UpdateDesignerOption(userId, option);
			return Task.FromResult(option);
		}

		public DesignerOptionServiceBase GetDesignerOption(int userId, string pageName)
		{
			DesignerOptionServiceBase option;
			lock (options)
				return options.TryGetValue(userId + "/" + pageName, out option) ? option : null;
		}

		public string GetDesignerType(string pageName)
		{
			string type;
			return designers.TryGetValue(pageName, out type) ? type : null;
		}
	}
}
