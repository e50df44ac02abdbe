/*
 * Data-bound control designer for RadOrgChart. It adds a RadOrgChartActionList to the smart tag,
 * exposes the chart's data-field properties for that list to read, and draws a simple header box
 * at design time. GetContainerDesignTimeHtml builds that box from a title and an optional
 * subtitle.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.Design;
using System.ComponentModel.Design;
using System.Globalization;
using System.ComponentModel;
using System.Web.UI.Design.WebControls;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    public class RadOrgChartDesigner : DataBoundControlDesigner
    {
        private RadOrgChart _orgChart;
        public RadOrgChartDesigner() { }

        public override void Initialize(System.ComponentModel.IComponent component)
        {
            // The cast throws if the component is not a RadOrgChart. The field must be set before
            // the pass-through properties or GetDesignTimeHtml are used.
            _orgChart = (RadOrgChart)component;
            base.Initialize(component);
        }

        public override DesignerActionListCollection ActionLists
        {
            get
            {
                var actionList = new DesignerActionListCollection();
                actionList.AddRange(base.ActionLists);
                actionList.Add(new RadOrgChartActionList(this, this.Component));
                return actionList;
            }
        }

        #region Property and Tag Builder Methods

        /// <summary>
        /// These pass-throughs read and assign the chart directly, without going through a property
        /// descriptor.
        /// </summary>
        public string DataFieldParentID
        {
            get
            {
                return _orgChart.DataFieldParentID;
            }
            set
            {
                _orgChart.DataFieldParentID = value;
            }
        }

        public string DataFieldID
        {
            get
            {
                return _orgChart.DataFieldID;
            }
            set
            {
                _orgChart.DataFieldID = value;
            }
        }

        public string DataTextField
        {
            get
            {
                return _orgChart.DataTextField;
            }
            set
            {
                _orgChart.DataTextField = value;
            }
        }

        public string DataImageUrlField
        {
            get
            {
                return _orgChart.DataImageUrlField;
            }
            set
            {
                _orgChart.DataImageUrlField = value;
            }
        }

        public string DataCollapsedField
        {
            get
            {
                return _orgChart.DataCollapsedField;
            }
            set
            {
                _orgChart.DataCollapsedField = value;
            }
        }

        #endregion

        public override string GetDesignTimeHtml()
        {
            // The title is the control's type name and the subtitle is its ID; no content is
            // passed.
            return GetContainerDesignTimeHtml(_orgChart.GetType().Name, _orgChart.ID, null, null);
        }

        public static string GetContainerDesignTimeHtml(string title, string subtitle, string content, string contentAttributes)
        {
            var backgroundStyle = string.Empty;

            var titleText = title;
            // The " - " separator is added only for a non-empty subtitle. For example, title
            // "RadOrgChart" with subtitle "RadOrgChart1" renders as <strong>RadOrgChart</strong> -
            // RadOrgChart1, and a null ID renders the title alone.
            var subtitleText = !String.IsNullOrEmpty(subtitle) ? String.Format(CultureInfo.InvariantCulture, " - {0}", subtitle) : String.Empty;
            var contentHtml = string.Empty;

            // {0} and {3} receive the empty backgroundStyle and contentHtml, so the table holds
            // only the header row, whatever content and contentAttributes are passed.
            return String.Format(CultureInfo.InvariantCulture,
@"<table style=""border:1px solid #CCCCCC;"" cellspacing=""0"" cellpadding=""0"">
<tr>
<td nowrap style=""font:messagebox;background-color:#ffffff;color:#444444;{0}background-position:bottom;background-repeat:repeat-x;padding:4px;""><strong>{1}</strong>{2}</td>
</tr>{3}
</table>",
                backgroundStyle, titleText, subtitleText, contentHtml);
        }
    }
}
