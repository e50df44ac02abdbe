/*
 * Provides the base for web parts that show a GridControl. It keeps paging, config name, context
 * menu, toolbar, date format, export flag and column list as personalization. Columns are
 * persisted as a JSON string through ColumnsList. OnPreRender copies all of them onto the control
 * after the base culture and URL settings. It also forwards DisplayVariables when both the control
 * and this part implement IVariablesSupportedGrid.
 */
using System;
using System.Web.UI.WebControls.WebParts;
using System.Web.Script.Serialization;
using System.Collections.Generic;
using SelleZo.Sequence.Controls;
using SelleZo.Sequence.Flowtime.Controls;
using SelleZo.Sequence.Flowtime.SharePoint.Editors;


namespace SelleZo.Sequence.Flowtime.SharePoint
{
    public abstract class GridWebPart<T> : BaseWebPart<T> where T :GridControl
    {
        /// <summary>
        /// Zero means unset. The getter then reports 15, so an unsaved part pages by 15 rows, while
        /// any non-zero value, including negatives, is returned as is.
        /// </summary>
        int rowsPerPage;
        [ WebBrowsable(false)]
        [Personalizable(PersonalizationScope.User)]
        public int RowsPerPage
        {
            get
            {
                if (rowsPerPage == 0)
                    return 15;
                return this.rowsPerPage;
            }
            set { this.rowsPerPage = value; }
        }        

        private string configName;
        [WebBrowsable(false)]
        [Personalizable(PersonalizationScope.Shared)]
        public string ConfigName
        {
            get { return this.configName; }
            set { this.configName = value; }
        }

        private string contextMenu = "default";
        [WebBrowsable(false)]
        [Personalizable(PersonalizationScope.Shared)]
        public string ContextMenu
        {
            get { return this.contextMenu; }
            set { this.contextMenu = value; }
        }

        private string toolBar = "default"; 
        [WebBrowsable(false)]
        [Personalizable(PersonalizationScope.Shared)]
        public string ToolBar
        {
            get { return this.toolBar; }
            set { this.toolBar = value; }
        }

        /// <summary>
        /// "d" is the .NET standard short-date format specifier.
        /// </summary>
        string dateTimeFormat = "d"; 
        [WebBrowsable(false)]
        [Personalizable(PersonalizationScope.User)]
        public string DateTimeFormat
        {
            get { return this.dateTimeFormat; }
            set { this.dateTimeFormat = value; }
        }


        /// <summary>
        /// Created lazily, so Columns never returns null. On a new part it returns an empty list,
        /// which serializes as "[]".
        /// </summary>
        private List<Column> columns = null;
        public List<Column> Columns
        {
            get
            {
                if (columns == null)
                {
                    columns = new List<Column>();
                }
                return columns;
            }
        }

        /// <summary>
        /// Personalization stores only this JSON string. The getter serializes the current Columns
        /// list, and the setter replaces the whole list with the deserialized one instead of
        /// merging into it.
        /// </summary>
        [WebBrowsable(false)]
        [Personalizable(PersonalizationScope.User)]
        public string ColumnsList
        {
            get { return new JavaScriptSerializer().Serialize(this.Columns); }
            set { this.columns = new JavaScriptSerializer().Deserialize<List<Column>>(value); }
        }


        private bool exportable = true;
        [WebBrowsable(false)]
        [Personalizable(PersonalizationScope.User)]
        public bool Exportable
        {
            get { return this.exportable; }
            set { this.exportable = value; }
        }

        /// <summary>
        /// Virtual so subclasses can back it with their own personalized field. It is read only
        /// through the IVariablesSupportedGrid check in OnPreRender.
        /// </summary>
        [WebBrowsable(false)]
        [Obsolete]
        public virtual bool DisplayVariables { get; set; }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            if (Control != null)
            {   
                this.Control.ConfigName = this.ConfigName;
                this.Control.PageSize = this.RowsPerPage;
                this.Control.Columns = this.Columns;
                // The context menu, toolbar and date format are read from the backing fields,
                // which hold the same values their properties return.
                this.Control.ContextMenu = this.contextMenu;
                this.Control.ToolBar = this.toolBar;
                this.Control.DefaultDateTimeFormat = this.dateTimeFormat;
                this.Control.Exportable = this.Exportable;

                // Both sides must implement the interface. If either one does not,
                // DisplayVariables is not forwarded.
                if (Control is IVariablesSupportedGrid && (this is IVariablesSupportedGrid))
                {
                    ((IVariablesSupportedGrid)Control).DisplayVariables = ((IVariablesSupportedGrid)this).DisplayVariables;
                }
                
            }
        }
    }
}
