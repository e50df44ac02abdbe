using System.Web.UI;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>A part of a data pager: buttons, a slider, a page size box, a go-to-page box or a template.</summary>
    public abstract class RadDataPagerField
    {
        /// <summary>The pager whose Fields hold this field; set when the field is added to them.</summary>
        public RadDataPager Owner { get; internal set; }
    }

    /// <summary>The kinds of buttons a button field shows.</summary>
    public enum PagerButtonFieldType
    {
        NextPrev,
        Numeric,
        NextPrevNumeric
    }

    /// <summary>Previous/next buttons, numeric page buttons, or both.</summary>
    public class RadDataPagerButtonField : RadDataPagerField
    {
        public PagerButtonFieldType FieldType { get; set; }
    }

    /// <summary>A slider choosing the page.</summary>
    public class RadDataPagerSliderField : RadDataPagerField
    {
    }

    /// <summary>A box choosing the page size.</summary>
    public class RadDataPagerPageSizeField : RadDataPagerField
    {
    }

    /// <summary>A box the user types the page number to go to in.</summary>
    public class RadDataPagerGoToPageField : RadDataPagerField
    {
    }

    /// <summary>A numeric box choosing the page size.</summary>
    public class RadDataPagerNumericPageSizeField : RadDataPagerField
    {
    }

    /// <summary>A field made of its own template.</summary>
    public class RadDataPagerTemplatePageField : RadDataPagerField
    {
        [TemplateContainer(typeof(RadDataPager))]
        public ITemplate PagerTemplate { get; set; }
    }
}
