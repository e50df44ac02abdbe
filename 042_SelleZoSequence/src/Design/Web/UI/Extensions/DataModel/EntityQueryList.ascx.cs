/*
 * User control that lists the query names of an entity model's default container, with an optional
 * section of imported queries, and filters them as the user types. The names are cached in a
 * ViewState list. The ViewState flag Initialized marks that the first render is done. The
 * per-request rebind flag asks for the names to be reloaded and bound again. On the first render
 * OnPreRender registers a debounced search script, sizes the list and binds it. After that it
 * binds only when rebind is set, while the search postback binds from the cached names.
 */
using System;
using System.Linq;
using System.Web.UI;
using SelleZo.Sequence.Data.Modeling;
using System.Text;
using SelleZo.Sequence.DataAnnotations;
using SelleZo.Sequence.Diagnostics;

namespace SelleZo.Sequence.Design.Web.UI.Extensions.DataModel
{
    public class EntityQueryList : SequenceUserControl
    {
        private EntityModel entityModel;
        private bool rebind;

        protected System.Web.UI.WebControls.Panel Wrapper;
        protected System.Web.UI.WebControls.Label SearchQueryLabel;
        protected System.Web.UI.WebControls.TextBox SearchQueryTextBox;
        protected UpdatePanel EntityQueryListUpdatePanel;
        protected System.Web.UI.WebControls.ListBox QueryListBox;
        protected System.Web.UI.WebControls.RequiredFieldValidator QueryListBoxRequiredValidator;

        /// <summary>
        /// Setting a model after the first render flags a rebind for this request. Before that, the
        /// first render binds anyway.
        /// </summary>
        public EntityModel EntityModel
        {
            get { return entityModel; }
            set
            {
                entityModel = value;
                rebind = Initialized;
            }
        }

        public bool ShowImportedQueries { get; set; }

        /// <summary>
        /// Returns the item value, which keeps any "ref:" prefix, or an empty string when nothing
        /// is selected.
        /// </summary>
        public string SelectedQueryName
        {
            get
            {
                if (QueryListBox.SelectedIndex != -1)
                {
                    return QueryListBox.SelectedValue;
                }

                return String.Empty;
            }
        }

        public System.Web.UI.WebControls.Unit Height
        {
            get { return Wrapper.Height; }
            set { Wrapper.Height = value; }
        }

        /// <summary>
        /// Stored in ViewState, so it stays true across postbacks and is false only on a fresh load
        /// of the control.
        /// </summary>
        private bool Initialized
        {
            get { return ViewState.Get<bool>("Initialized"); }
            set { ViewState.Set<bool>("Initialized", value); }
        }

        /// <summary>
        /// The list is created and stored on first access, so the Clear and AddRange calls below
        /// change the same list that ViewState saves.
        /// </summary>
        private System.Collections.Generic.List<string> QueryNames
        {
            get
            {
                var ret = ViewState.Get<System.Collections.Generic.List<string>>("QueryNames");
                if (ret == null)
                {
                    ret = new System.Collections.Generic.List<string>();

                    ViewState.Set<System.Collections.Generic.List<string>>("QueryNames", ret);
                }

                return ret;
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            if(!Initialized)
            {
                rebind = true;

                var script = new StringBuilder();
                // Each change, keyup, copy, paste or cut restarts a 500 ms timer; when it fires,
                // the page posts back with the search box as the event target. Braces are doubled
                // because AppendFormat treats single braces as placeholders.
                script.AppendFormat(@"var querySearchTimeout;

                        $(function () {{
                            $(""#{0}"").on(""change keyup copy paste cut"", OnValueChanged);
                        }});

                        function OnValueChanged() {{
                            if (querySearchTimeout) {{
                                clearTimeout(querySearchTimeout);
                                querySearchTimeout = null;
                            }}

                            querySearchTimeout = setTimeout(function () {{
                                {1}
                                clearTimeout(querySearchTimeout);
                            }}, 500);
                        }}
                        
                        $(""#{0}"").focus();
                        ", this.SearchQueryTextBox.ClientID, Page.ClientScript.GetPostBackEventReference(this.SearchQueryTextBox, String.Empty));
                Page.ClientScript.RegisterStartupScript(this.GetType(), "focusOnSearch", script.ToString(), true);

                // The list is 50 pixels shorter than the wrapper, e.g. 400 gives 350; the int cast
                // drops any fraction.
                QueryListBox.Height = System.Web.UI.WebControls.Unit.Pixel(((int)this.Height.Value) - 50);

                Initialized = true;
            }

			// Initialized is already true at this point, so binding happens only when rebind is
			// set: on the first render, or after EntityModel was assigned.
			if (!Initialized || rebind)
			{
				BindQueriesToList();

				// Refreshing the UpdatePanel lets a partial postback show the new items.
				EntityQueryListUpdatePanel.Update();
			}
        }

        protected void SearchQueryTextBoxTextChanged(object sender, System.EventArgs e)
        {
            // Rebinds with the current search text. EnsureQueriesLoaded skips reloading unless
            // rebind is set, so the filter runs over the cached names.
            BindQueriesToList();
        }

        private void BindQueriesToList()
        {
            EnsureQueriesLoaded();

			QueryListBox.Items.Clear();

			var queries = QueryNames.AsQueryable();
			if (!String.IsNullOrEmpty(this.SearchQueryTextBox.Text))
			{
				// Case-insensitive substring match on the full name, prefix included: "ord"
				// matches "Orders", and "ref" matches every imported entry.
				queries = queries.Where(q => q.ToLower().Contains(this.SearchQueryTextBox.Text.ToLower()));
			}

            foreach (var query in queries)
            {
                var refSearch = query;

                // Imported entries keep "ref:" in the value but drop it from the text, e.g.
                // "ref:Sales/Orders" is shown as "Sales/Orders".
                if (query.StartsWith("ref:"))
                {
                    refSearch = query.Substring(4);
                }

                var item = new System.Web.UI.WebControls.ListItem(refSearch, query);
                QueryListBox.Items.Add(item);
            }
        }

        private void EnsureQueriesLoaded()
        {
            // Names are reloaded only on the first load or after a model change. When EntityModel
            // is null, the previously cached list is kept.
            if (!Initialized || rebind)
            {
                if (EntityModel != null)
                {
                    QueryNames.Clear();
                    // Local names are sorted on their own. Imported names are appended after them
                    // in their separately sorted order.
                    QueryNames.AddRange(EntityModel.DefaultContainer.Queries.Select(q => q.Name.LocalName).OrderBy(q => q));

					if(ShowImportedQueries)
					{
						QueryNames.AddRange(RetrieveImportedQueries(EntityModel));
					}
				}
            }
        }
        
        /// <summary>
        /// Checks each EntityImportAttribute on the context type, including inherited ones, that
        /// has a non-empty Alias. It lists the queries of container "ref:" plus the alias as
        /// "ref:alias/query" and sorts the result ordinally, ignoring case. An alias whose
        /// container lookup throws is traced and skipped.
        /// </summary>
        private static System.Collections.Generic.List<string> RetrieveImportedQueries(EntityModel model)
        {
            var queries = new System.Collections.Generic.List<string>();
            foreach (EntityImportAttribute attr in model.ContextType.GetCustomAttributes(typeof(EntityImportAttribute), true))
            {
                if(!String.IsNullOrEmpty(attr.Alias))
                {
                    var fullname = "ref:" + attr.Alias;
                    try
                    {
                        var container = model.GetContainer(fullname);
                        if(container != null)
                        {
                            foreach (var query in container.Queries)
                            {
                                queries.Add(fullname + "/" + query.Name.LocalName);
                            }
                        }
                    } 
                    catch (Exception ex)
                    {
                        if (DiagnosticUtility.Designtime.ShouldTraceError)
                        {
                            DiagnosticUtility.Designtime.TraceErrorData(ex);
                        }
                        // wrong or missing reference. Do not list it
                    }
                }
            }
            queries.Sort(StringComparer.OrdinalIgnoreCase);
            return queries;
        }
    }
}
