/*
 * Holds the text, click action and image URL of one tree menu entry; shorter constructors chain to
 * the three-argument one, filling omitted values with empty strings.
 */
namespace SelleZo.Sequence.Design.Web.UI.Obs
{
    public class TreeMenuItem
    {
        public TreeMenuItem():this(string.Empty, string.Empty, string.Empty)
        {

        }

        public TreeMenuItem(string text) : this(text, string.Empty, string.Empty)
        {

        }

        public TreeMenuItem(string text, string action) :  this(text, action, string.Empty)
        {

        }

        public TreeMenuItem(string text, string action, string imageUrl)
        {
            this.Text = text;
            this.OnClientClick = action;
            this.ImageUrl = imageUrl;
        }


        public string Text { get; set; }
        public string OnClientClick { get; set; }
        public string ImageUrl { get; set; }
        /// <summary>
        /// No constructor sets this, so it stays null unless assigned.
        /// </summary>
        public string CssClass { get; set; }
    }
}
