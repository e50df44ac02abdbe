/*
 * Edits the comparison operator of an explicit dimension. It adds a label and an auto-postback
 * combo of operators. At PreRender the combo is refilled with the operators that suit the type of
 * the dimension's data column and set to the current operator. Picking another operator converts
 * the item text back to a ComparisonOperator through the enum's TypeConverter and writes it
 * straight to the Dimension.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using System.Web.UI;
using System.Web.UI.WebControls;

using SelleZo.Sequence.Data;
using SelleZo.Sequence.Design;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Extensions;
using SelleZo.Sequence.Utility;

using SelleZo.Sequence.Web.HtmlControls;
using SelleZo.Sequence;
using SelleZo.Rad.Web.UI;

#endregion

namespace SelleZo.Sequence.Analytics.Design
{
    /// <summary>
    /// Custom editor to handle Dimensions of type InputDimension
    /// </summary>
    public class InputDimensionTypeSourceEditor : DimensionTypeSourceEditor
    {
        TypeConverter typeConverter;
        Label operatorLabel;
        RadComboBox operatorComboBox;
        
        /// <summary>
        /// The converter is fetched once and reused both to list the operators and to parse the
        /// selected text.
        /// </summary>
        TypeConverter Converter
        {
            get 
            {
                if(typeConverter == null)
                {
                    typeConverter = TypeDescriptor.GetConverter(typeof(ComparisonOperator));
                }
                return typeConverter;
            }
        }

        protected override void CreateDimensionValueControls()
        {
            // label
            this.operatorLabel = new Label();
            operatorLabel.ID = "OperatorLabel";
            operatorLabel.Text = "Operator";
            operatorLabel.AssociatedControlID = "OperatorDropDownList";
            operatorLabel.SkinID = "InputLabel";

            // dropdown list
            operatorComboBox = new RadComboBox();
            operatorComboBox.ID = "OperatorDropDownList";
            // AutoPostBack posts each new choice back at once, which runs the change handler.
            operatorComboBox.AutoPostBack = true;
            operatorComboBox.Skin = "AppWindow";
            operatorComboBox.EnableEmbeddedSkins = false;
            // Items show the pair's Key as text and carry its Value as the item value.
            operatorComboBox.DataValueField = "Value";
            operatorComboBox.DataTextField = "Key";
            operatorComboBox.SelectedIndexChanged += OnOperatorDropDownListSelectedIndexChanged;

            Controls.Add(operatorLabel);
            Controls.Add(operatorComboBox);
        }

        protected override void OnPreRender(EventArgs e)
        {
            // Binding at PreRender, after the event handlers, makes the list and its selection
            // reflect an operator that was just chosen. Cast throws if the standard values are not
            // string and ComparisonOperator pairs.
            this.operatorComboBox.DataSource = Converter.GetStandardValues().Cast<KeyValuePair<string, ComparisonOperator>>().Where(CanUseOperator);
            this.operatorComboBox.DataBind();
            this.operatorComboBox.SelectedValue = Dimension.Operator.ToString();
        }

        void OnOperatorDropDownListSelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            // The item text, which is the pair's Key, is converted rather than the item value.
            Dimension.Operator = (ComparisonOperator)Converter.ConvertFrom(operatorComboBox.SelectedItem.Text);
        }

        bool CanUseOperator(KeyValuePair<string, ComparisonOperator> c)
        {
            // The column's database type is mapped to a .NET type to decide which operators apply.
            Type t = DbTypeConvertor.ToType(Dimension.DataColumnReference.DataColumn.Type);
            // In, NotIn, IsNull and IsNotNull are offered for every column type.
            if (c.Value == ComparisonOperator.In ||      //IS ANY OF
                c.Value == ComparisonOperator.NotIn ||   //IS NONE OF
                c.Value == ComparisonOperator.IsNull ||
                c.Value == ComparisonOperator.IsNotNull)
            {
                return true;
            }
            bool isComparison = c.Value == ComparisonOperator.LessThan ||
                                c.Value == ComparisonOperator.LessThanOrEqual ||
                                c.Value == ComparisonOperator.GreaterThan ||
                                c.Value == ComparisonOperator.GreaterThanOrEqual;
            // Numeric and date columns also get the four ordering comparisons, and any other
            // operator returns false for them. Example: a date column with GreaterThan returns
            // true.
            if (TypeUtil.IsNumericType(t) || TypeUtil.IsDateType(t))  //for numbers and date type
            {
                if (isComparison)
                {
                    return true;
                }
            }
            else if ((typeof(string) == t))
            {
                // String columns get every operator except the ordering comparisons and
                // NotContains; columns of any other type get only the four operators that are
                // always offered.
                return !isComparison && c.Value != ComparisonOperator.NotContains;
            }
            return false;           
        }
    }
}
