/*
 * Holds a filter's configuration: what it filters, its field editors, and the texts and options of
 * its expressions. Every scalar setting is read from ViewState through GetViewStateValue with a
 * fixed default: "" for texts and ids, false or true for flags, the enum member with value 0 for
 * modes, and the full DateTime range for the shared calendar limits. FieldEditors is the
 * exception, a single collection held in a field rather than in ViewState.
 */
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>What the filter filters, its field editors and the texts and settings of its expressions.</summary>
    public partial class RadFilter
    {
        /// <summary>
        /// The collection is created with the control and never replaced, so markup and code add
        /// editors to this one instance.
        /// </summary>
        private readonly RadFilterDataFieldEditorCollection fieldEditors = new RadFilterDataFieldEditorCollection();

        /// <summary>The editors of the filtered data's fields.</summary>
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public RadFilterDataFieldEditorCollection FieldEditors
        {
            get { return fieldEditors; }
        }

        public virtual string FilterContainerID
        {
            // The filter container id and the data source control id are kept as given strings;
            // both default to "".
            get { return GetViewStateValue("FilterContainerID", string.Empty); }
            set { ViewState["FilterContainerID"] = value; }
        }

        public virtual string DataSourceControlID
        {
            get { return GetViewStateValue("DataSourceControlID", string.Empty); }
            set { ViewState["DataSourceControlID"] = value; }
        }

        public virtual RadFilterOperationMode OperationMode
        {
            // An unset mode reads as the enum member whose value is 0; DefaultGroupOperation below
            // works the same way.
            get { return GetViewStateValue("OperationMode", default(RadFilterOperationMode)); }
            set { ViewState["OperationMode"] = value; }
        }

        public virtual bool ShowAddGroupExpressionButton
        {
            // This is the only flag here that defaults to true; AllowFilterOnBlur defaults to
            // false.
            get { return GetViewStateValue("ShowAddGroupExpressionButton", true); }
            set { ViewState["ShowAddGroupExpressionButton"] = value; }
        }

        public virtual bool AllowFilterOnBlur
        {
            get { return GetViewStateValue("AllowFilterOnBlur", false); }
            set { ViewState["AllowFilterOnBlur"] = value; }
        }

        public virtual string DefaultFieldEditorFieldName
        {
            get { return GetViewStateValue("DefaultFieldEditorFieldName", string.Empty); }
            set { ViewState["DefaultFieldEditorFieldName"] = value; }
        }

        public virtual RadFilterGroupOperation DefaultGroupOperation
        {
            get { return GetViewStateValue("DefaultGroupOperation", default(RadFilterGroupOperation)); }
            set { ViewState["DefaultGroupOperation"] = value; }
        }

        public virtual DateTime SharedCalendarMinDate
        {
            // The minimum defaults to DateTime.MinValue and the maximum below to
            // DateTime.MaxValue, so unset limits span the whole DateTime range.
            get { return GetViewStateValue("SharedCalendarMinDate", DateTime.MinValue); }
            set { ViewState["SharedCalendarMinDate"] = value; }
        }

        public virtual DateTime SharedCalendarMaxDate
        {
            get { return GetViewStateValue("SharedCalendarMaxDate", DateTime.MaxValue); }
            set { ViewState["SharedCalendarMaxDate"] = value; }
        }

        public virtual string ApplyButtonText
        {
            // This text and the tooltip texts below all default to "".
            get { return GetViewStateValue("ApplyButtonText", string.Empty); }
            set { ViewState["ApplyButtonText"] = value; }
        }

        public virtual string BetweenDelimeterText
        {
            get { return GetViewStateValue("BetweenDelimeterText", string.Empty); }
            set { ViewState["BetweenDelimeterText"] = value; }
        }

        public virtual string AddExpressionToolTip
        {
            get { return GetViewStateValue("AddExpressionToolTip", string.Empty); }
            set { ViewState["AddExpressionToolTip"] = value; }
        }

        public virtual string AddGroupToolTip
        {
            get { return GetViewStateValue("AddGroupToolTip", string.Empty); }
            set { ViewState["AddGroupToolTip"] = value; }
        }

        public virtual string RemoveToolTip
        {
            get { return GetViewStateValue("RemoveToolTip", string.Empty); }
            set { ViewState["RemoveToolTip"] = value; }
        }
    }
}
