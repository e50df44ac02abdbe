using System.ComponentModel;
using System.Web.UI;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>An image gallery: shows a set of images a page at a time, with a pager.</summary>
    [ParseChildren(true)]
    [PersistChildren(false)]
    public class RadImageGallery : RadWebControl
    {
        private ImageGalleryPagerStyle pagerStyle;

        /// <summary>Where the pager is and what it shows.</summary>
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ImageGalleryPagerStyle PagerStyle
        {
            get { return pagerStyle ?? (pagerStyle = new ImageGalleryPagerStyle()); }
        }
    }

    /// <summary>The image gallery's pager: its position, page buttons and text.</summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ImageGalleryPagerStyle
    {
        [DefaultValue(ImageGalleryPagerPosition.Bottom)]
        public ImageGalleryPagerPosition Position { get; set; }

        /// <summary>How many page buttons the pager shows.</summary>
        [DefaultValue(10)]
        public int PageButtonCount { get; set; }

        /// <summary>The pager's text; {0} is the current page and {1} the page count.</summary>
        [DefaultValue("Page {0} of {1}")]
        public string PagerTextFormat { get; set; }

        /// <summary>Whether the pager shows when all images fit on one page.</summary>
        [DefaultValue(false)]
        public bool AlwaysVisible { get; set; }

        [DefaultValue(true)]
        public bool ShowPagerText { get; set; }

        public ImageGalleryPagerStyle()
        {
            Position = ImageGalleryPagerPosition.Bottom;
            PageButtonCount = 10;
            PagerTextFormat = "Page {0} of {1}";
            ShowPagerText = true;
        }
    }

    /// <summary>Where the image gallery's pager is.</summary>
    public enum ImageGalleryPagerPosition
    {
        Bottom,
        Top
    }
}
