/*
 * Turns an HTML editor column into template markup: a Label that shows the bound field in view
 * mode, and a rich text editor bound two-way to the same field in edit mode. The editor has a
 * fixed size of 500 by 300 pixels and one toolbar group of eight formatting tools. Its ID is
 * "gridEditor_" plus the column's UniqueName.
 */
namespace SelleZo.Rad.Web.Design 
{
    using System;
    using SelleZo.Rad.Web.UI;

    public class HTMLEditorColumnConverter : BoundColumnConverter
    {
        #region Constructors
        public HTMLEditorColumnConverter(GridHTMLEditorColumn column)
        :base(column)
		{
		}
        #endregion // Constructors

        #region Overrides
        /// <summary>
        /// In edit mode the editor's Content uses Bind so the edited HTML flows back on update; an
        /// empty DataField leaves Content unbound. EnableEmbeddedSkins="false" is added only when
        /// the owning grid has embedded skins turned off, so the editor follows the grid's skin
        /// setting.
        /// </summary>
        protected override string GetTemplateMarkup(bool isEditTemplate)
        {
            // View mode uses one-way Eval; for example, DataField "Notes" gives Text='<%#
            // Eval("Notes") %>'. With no DataField the Label gets no Text attribute and renders
            // empty.
            if (!isEditTemplate)
                return String.Format(
                  @"<asp:Label runat=""server"" {0}></asp:Label>"
                  , (String.IsNullOrEmpty(this.HTMLEditorColumn.DataField) ? String.Empty : "Text='<%# Eval(\"" + this.HTMLEditorColumn.DataField + "\") %>'"));

            // Edit Template
            return String.Format(
                @"<telerik:RadEditor ID=""gridEditor_{0}"" runat=""server"" Width=""500px"" Height=""300px"" {1} {2}>
                                            <Tools>
                                                <telerik:EditorToolGroup>
                                                    <telerik:EditorTool Name=""Italic"" />
                                                    <telerik:EditorTool Name=""Bold"" />
                                                    <telerik:EditorTool Name=""Underline"" />
                                                    <telerik:EditorTool Name=""StrikeThrough"" />
                                                    <telerik:EditorTool Name=""JustifyLeft"" /> 
                                                    <telerik:EditorTool Name=""JustifyCenter"" />
                                                    <telerik:EditorTool Name=""JustifyRight"" />
                                                    <telerik:EditorTool Name=""JustifyFull"" /> 
                                                </telerik:EditorToolGroup>
                                            </Tools>
                                        </telerik:RadEditor>"
                , this.HTMLEditorColumn.UniqueName
                , (String.IsNullOrEmpty(this.HTMLEditorColumn.DataField) ? String.Empty : "Content='<%# Bind(\"" + this.HTMLEditorColumn.DataField + "\") %>'")
                , (this.HTMLEditorColumn.Owner.OwnerGrid.EnableEmbeddedSkins ? String.Empty : @"EnableEmbeddedSkins=""false"""));
        }
        #endregion // Overrides

        #region Properties
        /// <summary>
        /// Casts Column back to the HTML editor column type that the constructor passed to the
        /// base.
        /// </summary>
        protected GridHTMLEditorColumn HTMLEditorColumn
        {
            get { return (GridHTMLEditorColumn)this.Column; }
        }
        #endregion // Properties
    }
}
