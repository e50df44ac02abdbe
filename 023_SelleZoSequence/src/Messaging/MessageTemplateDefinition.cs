/*
 * Keeps a message template as XML: a Templates root holding one Template element per culture, with
 * its text in CDATA. Definitions are read from the first table of a system data source. Each row
 * caches one read-only definition in its State, and Clone gives an editable copy with no cached
 * invoker. SetTemplate and RemoveTemplate rewrite the XML string, GetTemplate and
 * GetTemplateOrDefault read it by culture, and TemplateInvoker parses it once for expression
 * evaluation.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;
#pragma warning disable 618

namespace SelleZo.Sequence.Messaging
{
	[Serializable]
	public sealed class MessageTemplateDefinition : ISystemDefinitionObject, ICloneable
	{
		/// <summary>
		/// Identifies the system data source whose first table holds the template rows with
		/// fldGuid, fldName and fldTemplate.
		/// </summary>
		internal static readonly Guid TableDataSourceGuid = new Guid("7cea03cd-a117-4de0-98cd-0dcf24c9ea67");
		/// <summary>
		/// Format string filled with a culture name; XPath string equality is case-sensitive, so
		/// the culture must match the stored Culture attribute exactly.
		/// </summary>
		internal static readonly string TemplatePath = "Templates/Template[(@Culture=\"{0}\")]";
		internal static readonly string DefaultTemplatePath = "Templates/Template[(@Culture=\"en-us\")]";
		/// <summary>
		/// XPath positions start at 1, so this selects the first Template in document order.
		/// </summary>
		internal static readonly string FirstTemplatePath = "Templates/Template[1]";

		public const string DefaultMessageTemplateName = "(Default Message Template)";

		private Guid id;
		private string name;
		private string data;
		private bool isReadOnly;
		private bool isLoading;
		private MessageTemplateInvoker templateInvoker;

		#region Constructors

		/// <summary>
		/// Leaves isReadOnly false; used when a definition is built from a data row.
		/// </summary>
		internal MessageTemplateDefinition(Guid id)
		{
			this.id = id;
		}

		internal MessageTemplateDefinition(string name)
			: this(Guid.NewGuid(), name)
		{ }

		/// <summary>
		/// Starts read-only, so the Name and Data setters throw until SetReadOnly(false) is called.
		/// </summary>
		internal MessageTemplateDefinition(Guid id, string name)
		{
			this.id = id;
			this.name = name;
			isReadOnly = true;
		}

		#endregion

		#region Properties

		[DataBinding("fldGuid")]
		public Guid Id { get { return id; } }

		[DataBinding("fldName")]
		public string Name
		{
			get { return name; }
			set
			{
				ValidateState();
				name = value;
			}
		}

		[DataBinding("fldTemplate")]
		public string Data
		{
			get { return data; }
			set
			{
				ValidateState();
				data = value;
			}
		}

		internal MessageTemplateInvoker TemplateInvoker
		{
			get
			{
				// The invoker is built from Data on first read and then kept; changing Data
				// afterwards does not rebuild it. A null or malformed Data makes XDocument.Parse
				// throw here.
				LazyInitializer.EnsureInitialized(ref templateInvoker,
					() => new MessageTemplateInvoker(XDocument.Parse(Data)));

				return templateInvoker;
			}
		}

		#endregion

		#region Public Methods

		public bool IsReadOnly
		{
			get { return isReadOnly; }
		}

		#endregion

		#region Internal Methods

		public object Clone()
		{
			// Shallow copy; the cached invoker is dropped so the copy builds its own from its data.
			var item = MemberwiseClone();
			((MessageTemplateDefinition)item).templateInvoker = null;
			((MessageTemplateDefinition)item).SetReadOnly(false);
			return item;
		}

		internal void SetReadOnly(bool readOnly)
		{
			this.isReadOnly = readOnly;
		}

		/// <summary>
		/// Adds or replaces the whole Template element for one culture. With Data null, a new
		/// Templates root is created. If culture "fr-FR" is already present, its element is swapped
		/// for a new one holding the new text. The data field is written directly, bypassing the
		/// read-only check.
		/// </summary>
		internal void SetTemplate(string template, string culture)
		{
			var xmlDoc = new XmlDocument();
			XmlNode templates;
			if (Data == null)
			{
				templates = xmlDoc.CreateElement("Templates");
				xmlDoc.AppendChild(templates);
			}
			else
			{
				xmlDoc.LoadXml(Data);
				templates = xmlDoc.SelectSingleNode("Templates");
			}

			var xpath = string.Format(TemplatePath, culture);
			var templateNode = xmlDoc.SelectSingleNode(xpath);

			var templateElement = xmlDoc.CreateElement("Template");
			templateElement.SetAttribute("Culture", culture);
			var cdata = xmlDoc.CreateCDataSection(template);
			templateElement.AppendChild(cdata);

			if (templateNode == null)
				templates.AppendChild(templateElement);
			else
				templates.ReplaceChild(templateElement, templateNode);

			data = xmlDoc.InnerXml;
		}

		/// <summary>
		/// Does nothing when Data is null; a culture with no element leaves the XML content
		/// unchanged, though data is still re-serialized.
		/// </summary>
		internal void RemoveTemplate(string culture)
		{
			var xmlDoc = new XmlDocument();
			if (Data != null)
			{
				xmlDoc.LoadXml(Data);

				XmlNode templates = xmlDoc.SelectSingleNode("Templates");
				var xpath = string.Format(TemplatePath, culture);
				var templateNode = xmlDoc.SelectSingleNode(xpath);
				if (templateNode != null)
				{
					templates.RemoveChild(templateNode);
				}

				data = xmlDoc.InnerXml;
			}
		}

		/// <summary>
		/// Any exception, including a missing culture or a null or malformed Data, becomes false
		/// with a null template.
		/// </summary>
		internal bool TryGetTemplate(string culture, out string template)
		{
			try
			{
				template = GetTemplate(culture);
				return true;
			}
			catch
			{
				template = null;
				return false;
			}
		}

		internal string GetTemplate(string culture)
		{
			var xmlDoc = new XmlDocument();
			xmlDoc.LoadXml(Data);

			var xpath = string.Format(TemplatePath, culture);
			var template = xmlDoc.SelectSingleNode(xpath);
			if (template == null)
				throw ThrowUtil.ItemDoesNotExist(
					string.Format(Rs.ExMessageTemplateNotFound, culture));

			return template.InnerText;
		}

		/// <summary>
		/// Falls back from the requested culture to en-us and then to the first Template, so it
		/// throws only when the document has no Template element at all.
		/// </summary>
		internal string GetTemplateOrDefault(string culture)
		{
			var xmlDoc = new XmlDocument();
			xmlDoc.LoadXml(Data);

			var xpath = string.Format(TemplatePath, culture);
			var template = xmlDoc.SelectSingleNode(xpath);
			if (template == null)
			{
				template = xmlDoc.SelectSingleNode(DefaultTemplatePath);
				if (template == null)
				{
					template = xmlDoc.SelectSingleNode(FirstTemplatePath);
					if (template == null)
						throw ThrowUtil.ItemDoesNotExist(string.Format(Rs.ExMessageTemplateNotFound, culture));
				}
			}

			return template.InnerText;
		}

		internal static IEnumerable<MessageTemplateDefinition> GetMessageTemplates(IServiceProvider provider)
		{
			IEnumerable<SystemDataRow> rows = GetMessageTemplateRows(provider);
			IList<MessageTemplateDefinition> templates = new List<MessageTemplateDefinition>();
			if (rows != null)
			{
				// Definitions come back sorted by name with the default string comparer.
				foreach (var dataRow in rows.OrderBy(r => r.Field<string>("fldName")))
					templates.Add(DataRowToMessageTemplateDefinition(dataRow));
			}
			return templates;
		}

		public static MessageTemplateDefinition GetMessageTemplate(IServiceProvider provider, Guid id)
		{
			MessageTemplateDefinition definition;
			if (!TryGetMessageTemplate(provider, id, out definition))
				throw ThrowUtil.ItemDoesNotExist(string.Format(CultureInfo.CurrentCulture,
					Rs.ExMessageTemplateNotFound, id));

			return definition;
		}

		public static bool TryGetMessageTemplate(IServiceProvider provider, Guid id, out MessageTemplateDefinition template)
		{
			// Matches the id exactly; the first matching row wins.
			return TryGetMessageTemplate(provider, "fldGuid", (Guid value) => value == id, out template);
		}

		public static MessageTemplateDefinition GetMessageTemplate(IServiceProvider provider, string name)
		{
			MessageTemplateDefinition definition;
			if (!TryGetMessageTemplate(provider, name, out definition))
				throw ThrowUtil.ItemDoesNotExist(string.Format(CultureInfo.CurrentCulture,
					Rs.ExMessageTemplateNotFound, name));

			return definition;
		}

		public static bool TryGetMessageTemplate(IServiceProvider provider, string name, out MessageTemplateDefinition template)
		{
			// Names match ordinally and case-insensitively, so "Welcome" finds a row named
			// "WELCOME"; with duplicate names the first row in table order is returned.
			return TryGetMessageTemplate(provider, "fldName"
				, (string value) => string.Compare(value, name, StringComparison.OrdinalIgnoreCase) == 0, out template);
		}

		static bool TryGetMessageTemplate<T>(IServiceProvider provider, string columnName, Func<T, bool> selectPredicate, out MessageTemplateDefinition definition)
		{
			definition = null;
			var row = GetMessageTemplateRows(provider).FirstOrDefault(dr => selectPredicate(dr.Field<T>(columnName)));

			if (row != null)
			{
				definition = DataRowToMessageTemplateDefinition(row);
				return true;
			}

			return false;
		}
		#endregion

		#region Load / Refresh Methods

		/// <summary>
		/// Throws a distinct error when the definition service, its data manager or a non-empty
		/// data set is missing; rows that are not SystemDataRow are dropped by OfType.
		/// </summary>
		static IEnumerable<SystemDataRow> GetMessageTemplateRows(IServiceProvider provider)
		{
			var svc = (IWorkflowDefinitionService)provider.GetService(typeof(IWorkflowDefinitionService));
			if (svc == null)
				throw ThrowUtil.WorkflowDefinitionServiceRequired();

			var dataManager = svc.DataManager;
			if (dataManager == null)
				throw ThrowUtil.SystemDataManagerRequired();

			var dataSet = dataManager.GetData(TableDataSourceGuid);
			if (dataSet == null || dataSet.Tables.Count == 0)
				throw ThrowUtil.MessageTemplateDataTableRequired();

			return dataSet.Tables[0].AsEnumerable().OfType<SystemDataRow>();
		}

		internal void BeginLoad()
		{
			this.isLoading = true;
		}

		internal void EndLoad()
		{
			this.isLoading = false;
		}

		void ValidateState()
		{
			if (isLoading)
				return;

			if (IsReadOnly)
				throw ThrowUtil.OperationOnReadOnlyItem();
		}
		#endregion

		/// <summary>
		/// Double-checked locking on the row's SyncRoot gives every caller the same cached instance
		/// per row; that instance is read-only, so callers must Clone it before editing.
		/// </summary>
		static MessageTemplateDefinition DataRowToMessageTemplateDefinition(SystemDataRow row)
		{
			MessageTemplateDefinition templateDef = (MessageTemplateDefinition)row.State;
			if (templateDef == null)
			{
				lock (row.SyncRoot)
				{
					templateDef = (MessageTemplateDefinition)row.State;
					if (templateDef == null)
					{
						templateDef = new MessageTemplateDefinition(row.Field<Guid>("fldGuid"));

						// BeginLoad and EndLoad bracket the load so the Name setter skips the
						// read-only check; the data field is assigned directly.
						templateDef.BeginLoad();
						templateDef.Name = row.Field<string>("fldName");
						templateDef.data = row.Field<string>("fldTemplate");
						templateDef.EndLoad();

						templateDef.SetReadOnly(true);
						row.State = templateDef;
					}
				}
			}
			return templateDef;
		}
	}
}
