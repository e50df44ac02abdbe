/*
 * Gathers the design-time values that BindableControlActionList writes into its client-side field
 * helper script: the query name of the surrounding data source, the control designer's ID and a
 * default entity type kind for the control. The query name comes from walking up to the naming
 * container's designer and reading the schema of its data source view. The entity kind comes from
 * a static table keyed by assembly-qualified control type names, built once when the class is
 * first used. When nothing matches, each getter falls back to a fixed value: an empty string or
 * "String".
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.ComponentModel;
using SelleZo.Sequence.Data.Modeling;


namespace SelleZo.Sequence.Web.UI.Design
{
	using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Web.UI;
    using System.Web.UI.Design;
	using SelleZo.Sequence.Forms.Design;

	internal static class BindableControlDesignTimeHelper
	{
        /// <summary>
        /// These are the assembly-qualified names of the ComboBox and RadioButtonList types under
        /// the first of the two assembly names in the map. GetControlDefaultEntityTypeKind compares
        /// against exactly these strings to apply its DataSourceID check.
        /// </summary>
        private const string comboBoxControlType = "SelleZo.Sequence.Forms.Web.UI.Controls.ComboBox, SelleZo.Sequence.Forms.Web.v8, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
        private const string radioButtonListControlType = "SelleZo.Sequence.Forms.Web.UI.Controls.RadioButtonList, SelleZo.Sequence.Forms.Web.v8, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
	    /// <summary>
	    /// Built once by InitializeTypeKindMap during type initialization and only read afterwards.
	    /// Its keys compare ordinally and case-sensitively, so a type name must match character for
	    /// character, including every part after the type name.
	    /// </summary>
	    private static IDictionary<string, string> controlTypeKindMap = InitializeTypeKindMap();

        /// <summary>
        /// Returns the data source view of the designer that belongs to the component's naming
        /// container, but only when that designer is one of the three data-bound designer kinds
        /// tested. A null designer, a missing naming container designer or any other designer kind
        /// gives null.
        /// </summary>
        internal static System.Web.UI.Design.DesignerDataSourceView GetNamingContainerDataSourceView(IDesigner designer) {
            if (designer != null) {
                IDesigner namingContainerDesigner =
                    ControlDesignerHelper.GetNamingContainerDesigner(designer.Component);
                if (namingContainerDesigner != null) {
                    if (namingContainerDesigner is System.Web.UI.Design.WebControls.DataBoundControlDesigner) {
                        return ((System.Web.UI.Design.WebControls.DataBoundControlDesigner) namingContainerDesigner).
                                   DesignerView;
                    }
                    if (namingContainerDesigner is System.Web.UI.Design.WebControls.BaseDataListDesigner) {
                        return ((System.Web.UI.Design.WebControls.BaseDataListDesigner) namingContainerDesigner).
                                   DesignerView;
                    }
                    if (namingContainerDesigner is System.Web.UI.Design.WebControls.RepeaterDesigner) {
                        return ((System.Web.UI.Design.WebControls.RepeaterDesigner) namingContainerDesigner).DesignerView;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns an empty string when there is no view, when its schema is not an entity schema
        /// or when the schema has no query. Otherwise it returns the LocalName of the query's name.
        /// </summary>
        internal static string GetQueryName(ControlDesignerAdapter adapter)
        {
        	string queryName = string.Empty;

			System.Web.UI.Design.DesignerDataSourceView designerView = GetNamingContainerDataSourceView(adapter.ControlDesigner);
			if (designerView != null)
			{
				// The as-cast turns a schema from a non-entity data source into null, so such
				// containers yield an empty name instead of an exception.
				IEntityDataSourceViewSchema viewSchema = designerView.Schema as IEntityDataSourceViewSchema;
				if(viewSchema != null && viewSchema.Query != null)
				{
					queryName = viewSchema.Query.Name.LocalName;
				}
			}

			return queryName;
        }

        /// <summary>
        /// Returns the control designer's ID, or an empty string when the adapter has no control
        /// designer; the client script receives this as the element name.
        /// </summary>
        internal static string GetElementName(ControlDesignerAdapter adapter) {
            string name = string.Empty;
            ControlDesigner controlDesigner = adapter.ControlDesigner;
            if(controlDesigner != null) {
                name = controlDesigner.ID;
            }
            return name;
        }

		/// <summary>
		/// Looks up the control's exact runtime type in the map and defaults to "String" for any
		/// unlisted type. For example, a DatePicker under either assembly name gives "Date" and a
		/// NumericTextBox gives "Int32". A type absent from the map, such as the standard ASP.NET
		/// TextBox, gives "String".
		/// </summary>
		internal static string GetControlDefaultEntityTypeKind(ControlDesignerAdapter adapter)
		{
            string entityType;
            if (!controlTypeKindMap.TryGetValue(adapter.Control.GetType().AssemblyQualifiedName, out entityType))
                entityType = "String";
            // A ComboBox or RadioButtonList named by the two constants maps to "List", but only
            // while its DataSourceID property holds a value. With an empty or null DataSourceID
            // the method returns "String" instead. Types under the other assembly name skip this
            // check and keep "List".
            if(adapter.Control.GetType().AssemblyQualifiedName == comboBoxControlType || adapter.Control.GetType().AssemblyQualifiedName == radioButtonListControlType)
            {
                if(string.IsNullOrEmpty((string) System.ComponentModel.TypeDescriptor.GetProperties(adapter.Control)["DataSourceID"].GetValue(adapter.Control)))
                {
                    return "String";
                }
            }
            return entityType;
        }

	    /// <summary>
	    /// Registers control types under both assembly names, mapping each to the kind name
	    /// returned to the client script; the Editor entry appears only under the first.
	    /// Dictionary.Add throws on a duplicate key, and here that would fail the static
	    /// initialization, so each full name may appear only once.
	    /// </summary>
	    private static IDictionary<string, string> InitializeTypeKindMap()
	    {
	        var dictionary = new Dictionary<string, string>();
            dictionary.Add("SelleZo.Sequence.Forms.Web.UI.Controls.TextBox, SelleZo.Sequence.Forms.Web.v8, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", "String");
            dictionary.Add("SelleZo.Sequence.Forms.Web.UI.Controls.TextArea, SelleZo.Sequence.Forms.Web.v8, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", "MultilineText");
            dictionary.Add("SelleZo.Sequence.Forms.Web.UI.Controls.TimePicker, SelleZo.Sequence.Forms.Web.v8, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", "Time");
            dictionary.Add("SelleZo.Sequence.Forms.Web.UI.Controls.DatePicker, SelleZo.Sequence.Forms.Web.v8, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", "Date");
            dictionary.Add("SelleZo.Sequence.Forms.Web.UI.Controls.MonthYearPicker, SelleZo.Sequence.Forms.Web.v8, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", "Date");
            dictionary.Add("SelleZo.Sequence.Forms.Web.UI.Controls.DateInput, SelleZo.Sequence.Forms.Web.v8, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", "Date");
            dictionary.Add("SelleZo.Sequence.Forms.Web.UI.Controls.DateTimePicker, SelleZo.Sequence.Forms.Web.v8, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", "DateTime");
            // The ComboBox and RadioButtonList entries reuse the constants, so the map and the
            // DataSourceID check rely on identical strings.
            dictionary.Add(comboBoxControlType, "List");
            dictionary.Add(radioButtonListControlType, "List");            dictionary.Add("SelleZo.Sequence.Forms.Web.UI.Controls.NumericTextBox, SelleZo.Sequence.Forms.Web.v8, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", "Int32");
            dictionary.Add("SelleZo.Sequence.Forms.Web.UI.Controls.CheckBox, SelleZo.Sequence.Forms.Web.v8, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", "Boolean");
            dictionary.Add("SelleZo.Sequence.Forms.Web.UI.Controls.HyperLink, SelleZo.Sequence.Forms.Web.v8, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", "Url");
            dictionary.Add("SelleZo.Sequence.Forms.Web.UI.Controls.FileUpload, SelleZo.Sequence.Forms.Web.v8, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", "Attachment");
            dictionary.Add("SelleZo.Sequence.Forms.Web.UI.Controls.AsyncFileUpload, SelleZo.Sequence.Forms.Web.v8, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", "Attachment");
            dictionary.Add("SelleZo.Sequence.Forms.Web.UI.Controls.Editor, SelleZo.Sequence.Forms.Web.v8, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", "MultilineText");
            // This second group repeats the kinds for types under the other assembly name. A
            // control's type resolves to only one of these names, depending on which assembly it
            // was loaded from.
            dictionary.Add("SelleZo.Sequence.Forms.Web.UI.Controls.TextBox, SelleZo.Sequence.Forms.Web, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", "String");
            dictionary.Add("SelleZo.Sequence.Forms.Web.UI.Controls.TextArea, SelleZo.Sequence.Forms.Web, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", "MultilineText");
            dictionary.Add("SelleZo.Sequence.Forms.Web.UI.Controls.TimePicker, SelleZo.Sequence.Forms.Web, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", "Time");
            dictionary.Add("SelleZo.Sequence.Forms.Web.UI.Controls.DatePicker, SelleZo.Sequence.Forms.Web, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", "Date");
            dictionary.Add("SelleZo.Sequence.Forms.Web.UI.Controls.MonthYearPicker, SelleZo.Sequence.Forms.Web, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", "Date");
            dictionary.Add("SelleZo.Sequence.Forms.Web.UI.Controls.DateInput, SelleZo.Sequence.Forms.Web, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", "Date");
            dictionary.Add("SelleZo.Sequence.Forms.Web.UI.Controls.DateTimePicker, SelleZo.Sequence.Forms.Web, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", "DateTime");
            dictionary.Add("SelleZo.Sequence.Forms.Web.UI.Controls.ComboBox, SelleZo.Sequence.Forms.Web, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", "List");
            dictionary.Add("SelleZo.Sequence.Forms.Web.UI.Controls.RadioButtonList, SelleZo.Sequence.Forms.Web, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", "List");            dictionary.Add("SelleZo.Sequence.Forms.Web.UI.Controls.NumericTextBox, SelleZo.Sequence.Forms.Web, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", "Int32");
            dictionary.Add("SelleZo.Sequence.Forms.Web.UI.Controls.CheckBox, SelleZo.Sequence.Forms.Web, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", "Boolean");
            dictionary.Add("SelleZo.Sequence.Forms.Web.UI.Controls.HyperLink, SelleZo.Sequence.Forms.Web, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", "Url");
            dictionary.Add("SelleZo.Sequence.Forms.Web.UI.Controls.FileUpload, SelleZo.Sequence.Forms.Web, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", "Attachment");
            dictionary.Add("SelleZo.Sequence.Forms.Web.UI.Controls.AsyncFileUpload, SelleZo.Sequence.Forms.Web, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", "Attachment");
            return dictionary;
	    }

	}
}
