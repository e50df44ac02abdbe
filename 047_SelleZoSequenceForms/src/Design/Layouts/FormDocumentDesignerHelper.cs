/*
 * Inserts prebuilt HTML fragments into the designed document for the layout tree drawn below:
 * headers, footers, sections, placeholders, rows and columns. Each entry point picks a template,
 * an anchor element and a location, then goes through the six-argument AddElementsToDocument. That
 * method can fill in the control tag prefix, asks the root designer to insert the markup and
 * raises one element-changed notification. Sections and placeholders are placed by scanning the
 * layout's existing rows. New rows copy the column structure of an existing row instead of using a
 * fixed template.
 */
namespace SelleZo.Sequence.Forms.Design.Layouts
{
    using System.Text;
    using System.IO;

    using SelleZo.Sequence.Forms.Design.Html;

    /*  HTML structure
     * +-- Form
     *     +-- Header
     *     +-- Section
     *     |   +-- SectionHeader
     *     |   +-- SectionBody
     *     |       +-- Row
     *     |           +-- Column
     *     +-- PlaceHolder
     *     +-- Footer
     */

    /// <summary>
    /// Utility class for form document designer operations.
    /// </summary>
    internal static class FormDocumentDesignerHelper
    {
        #region Html

        /// <summary>
        /// {0} is replaced by the environment's control tag prefix, so callers pass
        /// applyControlFormat as true; the same holds for the footer template.
        /// </summary>
        private const string HeaderHtml = "\r\n\r\n<div class=\"sqf-layout-row sqf-header\">\r\n    <h1><{0}:Text runat=\"server\">Form Header</{0}:Text></h1>\r\n    <small><{0}:Text runat=\"server\">Form Description</{0}:Text></small>\r\n</div>\r\n\r\n    ";

        private const string FooterHtml = "\r\n\r\n<div class=\"sqf-layout-row sqf-footer\">\r\n    <{0}:Button runat=\"server\" Text=\"Save\"></{0}:Button>\r\n    <{0}:SubmitButton runat=\"server\" Text=\"Submit\" Primary=\"True\"></{0}:SubmitButton>\r\n</div>\r\n\r\n    ";

        /// <summary>
        /// The section templates write the sq8 prefix literally and contain no placeholder, so
        /// formatting them leaves the text unchanged.
        /// </summary>
        private const string SectionHeaderHtml = "\r\n  \r\n  \t<div class=\"sqf-section-header\">\r\n      <h2><sq8:Text runat=\"server\">Section Header</sq8:Text></h2>\r\n      <small><sq8:Text runat=\"server\">Section description</sq8:Text></small>\r\n    </div>\r\n\r\n    ";

        private const string SectionBodyHtml = "\r\n\r\n    <div class=\"sqf-section-body sqf-container\">\r\n      <div class=\"sqf-row\" >\r\n        <div class=\"sqf-col-xs-12\"></div>\r\n      </div>\r\n    </div>\r\n\r\n    ";

        private const string OneColumnSectionHtml = "\r\n\r\n<div class=\"sqf-layout-row sqf-section\">\r\n  \r\n  \t<div class=\"sqf-section-header\">\r\n      <h2><sq8:Text runat=\"server\">Section Header</sq8:Text></h2>\r\n      <small><sq8:Text runat=\"server\">Section description</sq8:Text></small>\r\n    </div>\r\n\r\n    \r\n    <div class=\"sqf-section-body sqf-container\">\r\n        <div class=\"sqf-row\" >\r\n            <div class=\"sqf-col-xs-12\"></div>\r\n        </div>\r\n    </div>\r\n    \r\n</div>\r\n\r\n    ";

        private const string TwoColumnSectionHtml = "\r\n\r\n<div class=\"sqf-layout-row sqf-section\">\r\n  \r\n  \t<div class=\"sqf-section-header\">\r\n      <h2><sq8:Text runat=\"server\">Section Header</sq8:Text></h2>\r\n      <small><sq8:Text runat=\"server\">Section description</sq8:Text></small>\r\n    </div>\r\n\r\n    \r\n    <div class=\"sqf-section-body sqf-container\">\r\n        <div class=\"sqf-row\" >\r\n            <div class=\"sqf-col-xs-12 sqf-col-md-6\"></div>\r\n            <div class=\"sqf-col-xs-12 sqf-col-md-6\"></div>\r\n        </div>\r\n    </div>\r\n    \r\n</div>\r\n\r\n    ";

        /// <summary>
        /// The placeholder, column and row templates have no placeholder and every caller inserts
        /// them without formatting.
        /// </summary>
        private const string PlaceHolderHtml = "\r\n\r\n    <div class=\"sqf-layout-row sqf-placeholder\"></div>\r\n\r\n    ";

        private const string ColumnHtml = "\r\n    <div class=\"sqf-col-xs-12\"></div>\r\n    ";

        private const string RowHtml = "\r\n\r\n    <div class=\"sqf-row\">\r\n    <div class=\"sqf-col-xs-12\"></div>\r\n    \r\n    </div>\r\n\r\n    ";

        #endregion //Html

        #region Form

        /// <summary>
        /// The header goes in as the first child and the footer as the last child of the layout
        /// element, with change events suppressed during insertion.
        /// </summary>
        internal static void AddHeader(HtmlElement layoutHtmlElement)
        {
            AddElementsToDocument(HeaderHtml, true, layoutHtmlElement, FormElementLocation.FirstChild, true);
        }

        internal static void AddFooter(HtmlElement layoutHtmlElement)
        {
            AddElementsToDocument(FooterHtml, true, layoutHtmlElement, FormElementLocation.LastChild, true);
        }
        #endregion Form

        #region Section

        internal static void AddPlaceHolder(HtmlElement layoutHtmlElement)
        {
            AddSectionOrPlaceHolder(layoutHtmlElement, PlaceHolderHtml, false);
        }

        internal static void AddOneColumnSection(HtmlElement layoutHtmlElement)
        {
            AddSectionOrPlaceHolder(layoutHtmlElement, OneColumnSectionHtml);
        }

        internal static void AddTwoColumnSection(HtmlElement layoutHtmlElement)
        {
            AddSectionOrPlaceHolder(layoutHtmlElement, TwoColumnSectionHtml);
        }

        /// <summary>
        /// Inserts next to the referenced element instead of using the scan in
        /// AddSectionOrPlaceHolder, and does not suppress change events during insertion.
        /// </summary>
        internal static void AddOneColumnSectionAbove(HtmlElement referencedHtmlElement)
        {
            AddElementsToDocument(OneColumnSectionHtml, true, referencedHtmlElement, FormElementLocation.Before, false);
        }

        internal static void AddOneColumnSectionBelow(HtmlElement referencedHtmlElement)
        {
            AddElementsToDocument(OneColumnSectionHtml, true, referencedHtmlElement, FormElementLocation.After, false);
        }

        internal static void AddPlaceHolderAbove(HtmlElement referencedHtmlElement)
        {
            AddElementsToDocument(PlaceHolderHtml, false, referencedHtmlElement, FormElementLocation.Before, false);
        }

        internal static void AddPlaceHolderBelow(HtmlElement referencedHtmlElement)
        {
            AddElementsToDocument(PlaceHolderHtml, false, referencedHtmlElement, FormElementLocation.After, false);
        }

        /// <summary>
        /// The section header becomes the first child and the section body the last child of the
        /// given element, so adding both keeps the header above the body.
        /// </summary>
        internal static void AddSectionHeader(HtmlElement layoutHtmlElement)
        {
            AddElementsToDocument(SectionHeaderHtml, true, layoutHtmlElement, FormElementLocation.FirstChild, true);
        }

        internal static void AddSectionBody(HtmlElement layoutHtmlElement)
        {
            AddElementsToDocument(SectionBodyHtml, false, layoutHtmlElement, FormElementLocation.LastChild, true);
        }

        #endregion //Section

        #region Row

        /// <summary>
        /// The row is both the anchor and the element whose designer locates the root and receives
        /// the change notification.
        /// </summary>
        internal static void AddRowAbove(HtmlElement rowHtmlElement)
        {
            AddRow(rowHtmlElement, rowHtmlElement, FormElementLocation.Before);
        }

        internal static void AddRowBelow(HtmlElement rowHtmlElement)
        {
            AddRow(rowHtmlElement, rowHtmlElement, FormElementLocation.After);
        }

        /// <summary>
        /// Here the column supplies the root designer and receives the change notification, while
        /// the new row is placed before or after the column's row.
        /// </summary>
        internal static void AddRowAboveByColumn(HtmlElement columnHtmlElement, HtmlElement rowHtmlElement)
        {
            AddRow(columnHtmlElement, rowHtmlElement, FormElementLocation.Before);
        }

        internal static void AddRowBelowByColumn(HtmlElement columnHtmlElement, HtmlElement rowHtmlElement)
        {
            AddRow(columnHtmlElement, rowHtmlElement, FormElementLocation.After);
        }

        internal static void AddRowByContainer(HtmlElement containerHtmlElement)
        {
            // ContainerHtmlElementNode creates RowHtmlElementNode children for children whose
            // designer carries a RowHtmlElementDesignerExtension, and returns null for the others.
            var container = new ContainerHtmlElementNode(containerHtmlElement);
            var rowNodes = container.ChildNodes;
            var rowCount = rowNodes.Count;

            // With no rows, the unformatted default row template is placed by the same scan used
            // for sections. Otherwise the last row is cloned and inserted right after it, so with
            // three rows the copy of the third becomes the fourth.
            if (rowCount == 0)
            {
                AddSectionOrPlaceHolder(containerHtmlElement, RowHtml, false);
            }
            else
            {
                var rowNode = (RowHtmlElementNode)rowNodes[rowCount - 1];

                AddElementsToDocument(GetRowHtmlForAdd(rowNode), false, containerHtmlElement, rowNode.HtmlElement, FormElementLocation.After, false);
            }
        }

        #endregion //Row

        #region Column

        /// <summary>
        /// The new column goes first in the row, without formatting or event suppression.
        /// </summary>
        internal static void AddColumn(HtmlElement rowHtmlElement)
        {
            AddElementsToDocument(ColumnHtml, false, rowHtmlElement, FormElementLocation.FirstChild, false);
        }

        #endregion //Column

        #region Private

        private static void AddRow(HtmlElement htmlElement, HtmlElement rowHtmlElement, FormElementLocation location)
        {
            AddElementsToDocument(GetRowHtmlForAdd(new RowHtmlElementNode(rowHtmlElement)), false, htmlElement, rowHtmlElement, location, false);
        }

        /// <summary>
        /// Inserts before the first footer if there is one, else after the last section or
        /// placeholder seen, else as the layout's last child. For example, children Header,
        /// Section, PlaceHolder, Footer put the new markup before Footer; Header, Section put it
        /// after Section; Header alone appends it at the end.
        /// </summary>
        private static void AddSectionOrPlaceHolder(HtmlElement layoutHtmlElement, string html, bool applyControlFormat = true)
        {
            var layoutHtmlElementNode = new LayoutHtmlElementNode(layoutHtmlElement);
            HtmlElement lastSectionNode = null;
            HtmlElement footerNode = null;
            
            foreach (LayoutRowHtmlElementNode childNode in layoutHtmlElementNode.ChildNodes)
            {
                if (childNode.NodeType == LayoutRowHtmlElementType.Footer)
                {
                    footerNode = childNode.HtmlElement;
                    // Once a footer is found the scan stops, and the footer's position alone
                    // decides placement.
                    break;
                }

                if (childNode.NodeType == LayoutRowHtmlElementType.Section || childNode.NodeType == LayoutRowHtmlElementType.PlaceHolder)
                {
                    lastSectionNode = childNode.HtmlElement;
                }
            }
            
            if (footerNode != null)
            {
                AddElementsToDocument(html, applyControlFormat, layoutHtmlElement, footerNode, FormElementLocation.Before, true);
            }
            else if (lastSectionNode != null)
            {
                AddElementsToDocument(html, applyControlFormat, layoutHtmlElement, lastSectionNode, FormElementLocation.After, true);
            }
            else
            {
                AddElementsToDocument(html, applyControlFormat, layoutHtmlElement, FormElementLocation.LastChild, true);
            }
        }

        /// <summary>
        /// In this form the anchor element also supplies the root designer and receives the change
        /// notification.
        /// </summary>
        private static void AddElementsToDocument(string html, bool applyControlFormat, HtmlElement referencedHtmlElement, FormElementLocation location, bool suppressEvents)
        {
            AddElementsToDocument(html, applyControlFormat, referencedHtmlElement, referencedHtmlElement, location, suppressEvents);
        }

        /// <summary>
        /// htmlElement yields the root designer, the services and the element reported as changed.
        /// referencedHtmlElement only provides the designer Id that the location is applied to.
        /// </summary>
        private static void AddElementsToDocument(string html, bool applyControlFormat, HtmlElement htmlElement, HtmlElement referencedHtmlElement, FormElementLocation location, bool suppressEvents)
        {
            var formDocumentDesigner = htmlElement.Designer.RootDesigner;
            var designerHost = formDocumentDesigner.DesignerHost;
            var elementChangeService = (IFormDocumentChangeService)designerHost.GetService(typeof(IFormDocumentChangeService));
            var designerEnvironmentSettings = (IFormDesignerEnvironmentSettings)designerHost.GetService(typeof(IFormDesignerEnvironmentSettings));

            try
            {
                // Events are suppressed only while the insertion runs and are resumed in finally,
                // so an exception from formatting or insertion cannot leave them suppressed.
                if (suppressEvents)
                {
                    elementChangeService.SuppressEvents();
                }

                // For example, with a control tag prefix of ab, <{0}:Text becomes <ab:Text;
                // without formatting the template is passed as is.
                var htmlFormat = applyControlFormat
                    ? string.Format(html, designerEnvironmentSettings.ControlTagPrefix)
                    : html;

                formDocumentDesigner.AddElementsToDocument(htmlFormat, string.Empty, 0, referencedHtmlElement.Designer.Id, location);
            }
            finally
            {
                if (suppressEvents)
                {
                    elementChangeService.ResumeEvents();
                }
            }

            // Raised once, after events resume and only when insertion did not throw, reporting
            // the form element of htmlElement as changed.
            elementChangeService.OnElementChanged(new FormElementChangedEventArgs(htmlElement.FormElement));
        }

        /// <summary>
        /// Serialises a shell of the given row: the row's own start tag, then for each column node
        /// a start tag closed at once, then the row's end tag. The copy keeps the column layout but
        /// none of the columns' content, and a row with no column nodes gets the default ColumnHtml
        /// column. For example, a row with two columns yields a new row with two empty column
        /// elements built from those columns' attributes.
        /// </summary>
        private static string GetRowHtmlForAdd(RowHtmlElementNode rowHtmlElementNode)
        {
            var sb = new StringBuilder();
            var writer = new HtmlElementHtmlTextWriter(new StringWriter(sb));
            var formElement = rowHtmlElementNode.HtmlElement.FormElement;

            // Render tag for the row itself:
            writer.AddAttributes(formElement);
            writer.RenderBeginTag(formElement);

            // Render column(s):
            if (rowHtmlElementNode.ChildNodes.Count == 0)
            {
                // Render default column:
                writer.Write(ColumnHtml);
            }
            else
            {
                foreach (HtmlElementNode item in rowHtmlElementNode.ChildNodes)
                {
                    var columnFormElement = item.HtmlElement.FormElement;

                    // Render column attributes:
                    writer.AddAttributes(columnFormElement);
                    writer.RenderBeginTag(columnFormElement);
                    writer.RenderEndTag();
                }
            }

            writer.RenderEndTag();

            return sb.ToString();
        }

        #endregion //Private
    }
}
