/*
 * Edits the aliased imports of the entity model builder as rows in a list view. The rows live in
 * view state as a list of EntityImportItem, seeded on first access from the builder's aliased
 * imports. Before each add, delete or save, the text boxes are copied back into that list by
 * position, so typed values survive rebinding. Save replaces the builder's aliased imports with
 * the list, and each row's import box is read-only and filled through the ImportsExplorer dialog.
 */
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Data.Modeling.Design;
using SelleZo.Sequence.Data.Modeling.Emit;
using SelleZo.Sequence.Design.Extensions;
using SelleZo.Sequence.Design.Web.UI.Common.UserControls;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.Extensions.DataModel
{
	public partial class ImportsListEditor : ComponentDesignerView<EntityDataModel>
	{
		private DesigntimeEntityModelFactory EntityModelFactory {
			get { return this.Model.EntityModelFactory; }
		}

		private EntityModelBuilder Builder {
			get {
				DesigntimeEntityModelFactory modelFactory = this.EntityModelFactory;
				if (modelFactory != null) {
					return modelFactory.Builder;
				}

				return null;
			}
		}

		private IDataModel Model {
			// The hosting page must implement IDataModel; the cast throws otherwise.
			get { return (IDataModel) this.Page; }
		}

		private List<EntityImportItem> Imports {
			get {
				// When no list is stored it is built from the builder; if there is no builder,
				// null is stored and returned.
				var imports = this.ViewState.Get<List<EntityImportItem>>("Imports");
				if (imports == null) {
					var builder = this.Builder;
					if (builder != null) {
						imports = new List<EntityImportItem>(from i in builder.Imports where i.IsAliased select new EntityImportItem(this.NextId(), i.Alias, i.Namespace));
					}

					this.ViewState.Set("Imports", imports);
				}
				return imports;
			}
		}

		/// <summary>
		/// Saving happens through Save instead.
		/// </summary>
		public override void SaveTo(EntityDataModel component) {
			// Intentionally left empty.
		}

		internal void Save() {
			var builder = this.Builder;
			if (builder != null) {
				// Captures edits still in the text boxes before the builder is rewritten.
				this.SaveImportsState();

				var currentImports = this.Imports;
				// The builder's aliased imports are cleared and then redefined in list order.
				builder.ClearAliasedImports();

				foreach (var i in currentImports) {
					builder.DefineAliasedImport(i.Alias, i.Namespace);
				}
			}
		}

		protected override void CreateChildControls() {
			base.CreateChildControls();
			this.ImportsListView.ItemCommand += OnImportsListViewItemCommand;
			this.ImportsListView.ItemDeleting += OnImportsListViewItemDeleting;
			this.ImportsListView.ItemDataBound += OnImportsListViewItemDataBound;
			this.AddNewImportLinkButton.Click += OnAddNewImportLinkButtonClick;
		}

		protected override void OnPreRender(EventArgs e) {
			this.Page.ClientScript.RegisterShowModalDialogScriptBlock(this);
			// Binds only on the first render; on postbacks the add and delete handlers rebind
			// after changing the list.
			if (!IsPostBack) {
				BindData();
			}
			base.OnPreRender(e);
		}

		/// <summary>
		/// Rebuilds rows from the text boxes and collects blank, character and duplicate errors.
		/// The character loop stops once the count exceeds MaxValidationErrors, and duplicates are
		/// only checked below it. For two rows both aliased "x-1" the message is the two
		/// illegal-character errors and then "- Alias 'x-1' is not unique.", with every line but
		/// the first prefixed "- ".
		/// </summary>
		protected void OnImportsListViewCustomValidatorServerValidate(object source, ServerValidateEventArgs args) {
			args.IsValid = true;
			const int MaxValidationErrors = 10;

			var errors = new List<string>();
			var itemArray = this.ImportsListView.Items.Where(i => i.ItemType == ListViewItemType.DataItem).ToList();
			var items = new List<EntityImportItem>();
			for (var i = 0; i < itemArray.Count; i++) {
				var item = itemArray[i];

				var entityImportItem = new EntityImportItem(i);
				entityImportItem.Alias = item.FindControl<TextBox>("AliasTextBox").Text;
				entityImportItem.Namespace = item.FindControl<TextBox>("ImportTextBox").Text;
				items.Add(entityImportItem);
			}

			// Check for blank values.
			if (items.Any(i => i.Alias == null || i.Alias.Trim().Length == 0)) {
				errors.Add("The Alias is required.");
			}

			if (items.Any(i => i.Namespace == null || i.Namespace.Trim().Length == 0)) {
				errors.Add("The Import is required.");
			}

			// Check for identifier validity
			foreach (var item in items) {
				// Requires one or more word characters (\w also matches underscore), so an empty
				// alias fails here as well as in the blank check.
				var identifierRegex = new Regex(@"^[\d\w]+$");
				if (!identifierRegex.IsMatch(item.Alias)) {
					errors.Add($"Illegal characters in Alias '{item.Alias}'. Alias must consist of only letters and numbers.");
				}

				if (errors.Count > MaxValidationErrors)
					break;
			}

			// Check for duplicate aliases.
			if (errors.Count < MaxValidationErrors) {
				var duplicateAliases = from i in items
									   group i by i.Alias into g
									   where g.Count() > 1
									   select g.Key;
				foreach (var a in duplicateAliases) {
					errors.Add($"Alias '{a}' is not unique.");
					if (errors.Count > MaxValidationErrors)
						break;
				}
			}

			if (errors.Count > 0) {
				for (var i = 1; i < errors.Count; i++) {
					errors[i] = "- " + errors[i];
				}

				args.IsValid = false;
				((CustomValidator) source).ErrorMessage = String.Join("\n", errors.ToArray());
			}
		}

		/// <summary>
		/// Makes the import box read-only and wires its button to open the explorer dialog with the
		/// component's namespace as base path and the box's client id as the value target, so the
		/// import can only be chosen in the dialog.
		/// </summary>
		private void OnImportsListViewItemDataBound(object sender, ListViewItemEventArgs e) {
			var item = e.Item as ListViewDataItem;
			if (item != null) {
				var listItem = (EntityImportItem) item.DataItem;

				var namespaceControl = item.FindControl<TextBox>("ImportTextBox");
				var button = item.FindControl<Button>("ImportExplorerButton");

				namespaceControl.Attributes["readonly"] = "readonly";

				var options = new ImportsExplorerModalDialogOptions(this);
				options.BasePath = Component.EntityModelNamespace;
				options.CancelPostBack = true;
				options.ClientValueControl = namespaceControl.ClientID;
				button.OnClientClick = this.Page.ClientScript.GetShowModalDialogReference(options);
			}
		}

		private void OnImportsListViewItemDeleting(object sender, ListViewDeleteEventArgs e) {
			SaveImportsState();
			var items = this.Imports;
			// The data key holds the row's Id; edits are saved first so that the other rows keep
			// their typed values after the rebind.
			var id = (int) this.ImportsListView.DataKeys[e.ItemIndex].Value;
			var itemToRemove = items.FirstOrDefault(i => i.Id == id);
			if (itemToRemove != null) {
				items.Remove(itemToRemove);
			}
			BindData();
		}

		private void OnImportsListViewItemCommand(object sender, ListViewCommandEventArgs e) {
		}

		private void OnAddNewImportLinkButtonClick(object sender, EventArgs e) {
			// New rows cannot be added while the page fails validation.
			if (!this.Page.IsValid)
				return;

			SaveImportsState();
			var item = new EntityImportItem(NextId());
			item.Alias = CreateNewAlias();
			Imports.Add(item);
			BindData();
		}

		private void BindData() {
			if (this.EntityModelFactory != null) {
				this.ImportsListView.DataSource = this.Imports;
				this.ImportsListView.DataBind();
			}
		}

		/// <summary>
		/// Maps list-view rows to the stored list by index, which holds because the list view is
		/// bound to that same list in the same order.
		/// </summary>
		private void SaveImportsState() {
			var imports = Imports;
			var listItems = ImportsListView.Items.Where(i => i.ItemType == ListViewItemType.DataItem).ToList();
			for (var i = 0; i < listItems.Count; i++) {
				var item = listItems[i];
				var import = imports[i];

				import.Alias = item.FindControl<TextBox>("AliasTextBox").Text;
				import.Namespace = item.FindControl<TextBox>("ImportTextBox").Text;
			}
		}

		/// <summary>
		/// Picks one above the highest "ns" number: aliases "ns0", "ns3" and "foo" give ordinals 0,
		/// 3 and 0, so the result is "ns4"; an empty list gives "ns0" and a bare "ns" counts as 0.
		/// </summary>
		private string CreateNewAlias() {
			var imports = this.Imports;
			if (imports.Count == 0)
				return "ns0";

			var max = imports.Select(import => 
				(!String.IsNullOrEmpty(import.Alias) && import.Alias.StartsWith("ns", StringComparison.OrdinalIgnoreCase) &&
				Int32.TryParse(import.Alias.Substring("ns".Length), out int ordinal)) ? ordinal: 0).Max();
			return "ns" + (++max).ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Increments the counter kept in view state and stores it back, so each new row gets a
		/// fresh id across postbacks.
		/// </summary>
		private int NextId() {
			var next = this.ViewState.Get<int>("NextId");
			next++;
			this.ViewState.Set("NextId", next);
			return next;
		}

		/// <summary>
		/// Serializable so the list can be kept in view state.
		/// </summary>
		[Serializable]
		private class EntityImportItem
		{
			public EntityImportItem(int id) {
				this.Id = id;
			}

			public EntityImportItem(int id, string alias, string container) {
				this.Id = id;
				this.Alias = alias;
				this.Namespace = container;
			}

			public int Id { get; private set; }

			public string Alias { get; set; }

			public string Namespace { get; set; }
		}
	}
}
