using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Web.UI;

namespace SelleZo.Rad.Web.UI
{
    public enum NumericType { Number, Currency, Percent }

    public abstract partial class GridColumn
    {
        private Type dataType;

        /// <summary>The type of the column's values: the one set, else the one DataTypeName names, else string.</summary>
        public Type DataType
        {
            get
            {
                if (dataType == null && !string.IsNullOrEmpty(DataTypeName))
                {
                    dataType = Type.GetType(DataTypeName, false);
                }
                return dataType ?? typeof(string);
            }
            set
            {
                dataType = value;
                DataTypeName = value == null ? null : value.FullName;
            }
        }
    }

    public partial class GridNumericColumn
    {
        public NumericType NumericType { get; set; }

        /// <summary>Whether values are rounded to the column's decimal digits while typed.</summary>
        public bool AllowRounding { get; set; }

        /// <summary>Whether the value keeps its digits beyond the shown ones.</summary>
        public bool KeepNotRoundedValue { get; set; }
    }

    public partial class GridDateTimeColumn
    {
        public GridDateTimeColumn()
        {
            MinDate = new DateTime(1980, 1, 1);
            MaxDate = new DateTime(2099, 12, 31);
        }

        /// <summary>The earliest date the column's picker offers.</summary>
        public DateTime MinDate { get; set; }

        /// <summary>The latest date the column's picker offers.</summary>
        public DateTime MaxDate { get; set; }
    }

    public partial class GridDropDownColumn
    {
        internal bool IsBetweenFilter { get; set; }
    }

    /// <summary>A column whose values are typed through a mask, e.g. "(###) ###-####".</summary>
    public class GridMaskedColumn : GridBoundColumn
    {
        public string Mask { get; set; }
        /// <summary>The mask the value is shown with outside edit mode; empty shows it with Mask.</summary>
        public string DisplayMask { get; set; }
    }

    /// <summary>
    /// One position of a mask: a digit ('#'), a letter ('L'), a letter or digit ('a'), any
    /// character ('&amp;'), or a literal character (a backslash takes the next character as a literal).
    /// </summary>
    public class MaskPart
    {
        public MaskPart(string kind, char literal)
        {
            Kind = kind;
            Literal = literal;
        }

        /// <summary>"digit", "letter", "alphanumeric", "any" or "literal".</summary>
        public string Kind { get; private set; }

        public char Literal { get; private set; }

        /// <summary>The part as the client builds it: a JSON object.</summary>
        public string InitScript
        {
            get
            {
                if (Kind != "literal")
                {
                    return "{\"type\":\"" + Kind + "\"}";
                }
                return "{\"type\":\"literal\",\"text\":" + new System.Web.Script.Serialization.JavaScriptSerializer().Serialize(Literal.ToString()) + "}";
            }
        }
    }

    public class MaskParser
    {
        public List<MaskPart> Parse(string mask)
        {
            List<MaskPart> parts = new List<MaskPart>();
            if (string.IsNullOrEmpty(mask))
            {
                return parts;
            }
            for (int i = 0; i < mask.Length; i++)
            {
                char c = mask[i];
                switch (c)
                {
                    case '#':
                        parts.Add(new MaskPart("digit", c));
                        break;
                    case 'L':
                        parts.Add(new MaskPart("letter", c));
                        break;
                    case 'a':
                        parts.Add(new MaskPart("alphanumeric", c));
                        break;
                    case '&':
                        parts.Add(new MaskPart("any", c));
                        break;
                    case '\\':
                        if (i + 1 < mask.Length)
                        {
                            i++;
                            parts.Add(new MaskPart("literal", mask[i]));
                        }
                        break;
                    default:
                        parts.Add(new MaskPart("literal", c));
                        break;
                }
            }
            return parts;
        }
    }

    /// <summary>Validation a column's editor applies.</summary>
    public class GridColumnValidationSettings
    {
        private readonly StateBag ownerStateBag;

        public GridColumnValidationSettings(StateBag ownerStateBag, GridColumn owner)
        {
            this.ownerStateBag = ownerStateBag;
            Owner = owner;
        }

        public GridColumn Owner { get; private set; }
    }

    public partial class GridColumnCollection
    {
        public GridColumnCollection(GridTableView owner, ArrayList columns)
            : this(owner)
        {
            foreach (GridColumn column in columns)
            {
                Add(column);
            }
        }
    }

    public partial class GridTableViewCollection
    {
        public GridTableViewCollection(RadGrid owner, GridTableView ownerTableView)
            : this(ownerTableView)
        {
        }

        /// <summary>A collection holding the same table views (with no owner view).</summary>
        public GridTableViewCollection(GridTableViewCollection value)
            : this((GridTableView)null)
        {
            foreach (GridTableView view in value)
            {
                Add(view);
            }
        }

        public GridTableViewCollection(GridTableView[] value)
            : this((GridTableView)null)
        {
            foreach (GridTableView view in value)
            {
                Add(view);
            }
        }
    }

    public partial class GridLocalization
    {
        /// <summary>Text of the generated delete column's buttons.</summary>
        public string DeleteColumnText
        {
            get { return (string)viewState["Localization_DeleteColumnText"] ?? "Delete"; }
            set { viewState["Localization_DeleteColumnText"] = value; }
        }

        /// <summary>Added to a group header that continues the group of the page before.</summary>
        public string GroupContinuedText
        {
            get { return (string)viewState["Localization_GroupContinuedText"] ?? "(Continued)"; }
            set { viewState["Localization_GroupContinuedText"] = value; }
        }
    }
}
