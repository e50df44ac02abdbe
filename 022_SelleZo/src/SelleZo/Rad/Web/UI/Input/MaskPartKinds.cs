using System.Collections.Generic;
using System.ComponentModel;

namespace SelleZo.Rad.Web.UI
{
    // The kinds of mask part a masked text box's MaskParts hold besides those its Mask is parsed
    // into; the designer's mask part editor creates them.

    /// <summary>Fixed text the user does not type.</summary>
    public class LiteralMaskPart : MaskPart
    {
        public LiteralMaskPart()
            : base("literal", ' ')
        {
        }

        [DefaultValue("")]
        public string Text { get; set; } = string.Empty;
    }

    /// <summary>One digit.</summary>
    public class DigitMaskPart : MaskPart
    {
        public DigitMaskPart()
            : base("digit", '#')
        {
        }
    }

    /// <summary>One of a list of words.</summary>
    public class EnumerationMaskPart : MaskPart
    {
        public EnumerationMaskPart()
            : base("enumeration", ' ')
        {
        }

        [Editor("SelleZo.Rad.Web.Design.EnumerationMaskPartCollectionEditor, SelleZo.Rad.Web.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
        public List<string> Items { get; } = new List<string>();
    }

    /// <summary>A whole number between two limits.</summary>
    public class NumericRangeMaskPart : MaskPart
    {
        public NumericRangeMaskPart()
            : base("numericrange", ' ')
        {
        }
    }

    /// <summary>One letter, turned to lower case.</summary>
    public class LowerMaskPart : MaskPart
    {
        public LowerMaskPart()
            : base("lower", 'l')
        {
        }
    }

    /// <summary>One letter, turned to upper case.</summary>
    public class UpperMaskPart : MaskPart
    {
        public UpperMaskPart()
            : base("upper", 'u')
        {
        }
    }

    /// <summary>Any one character.</summary>
    public class FreeMaskPart : MaskPart
    {
        public FreeMaskPart()
            : base("any", '&')
        {
        }
    }
}
