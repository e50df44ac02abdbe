/*
 * Keeps a detached copy of a FontInfo's bold, italic, names, overline, size, strikeout and
 * underline settings. The copy can be changed apart from the style that owns the FontInfo and
 * written back later. The constructor takes the snapshot through CopyFrom. Callers adjust it
 * through the properties, and CopyTo then pushes it onto a target FontInfo. The Serializable
 * attribute lets the snapshot go through .NET binary serialization.
 */
using System;
using System.Security.Permissions;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Web.Utility;

namespace SelleZo.Sequence.Design.Web.UI.WebControls
{
    [Serializable]
    internal class FontInfoWrapper
    {
        // Fields
        private bool bold;
        private bool italic;
        private string[] names;
        private bool overline;
        private FontUnit size;
        private bool strikeout;
        private bool underline;

        // Methods
        internal FontInfoWrapper(FontInfo fontInfo)
        {
            this.CopyFrom(fontInfo);
        }

        /// <summary>
        /// Assigns a setting only when it differs from the target's current value, so settings that
        /// already match are not reassigned on the target.
        /// </summary>
        internal void CopyTo(FontInfo fontInfo)
        {
            if (fontInfo.Bold != this.Bold)
            {
                fontInfo.Bold = this.Bold;
            }
            if (fontInfo.Italic != this.Italic)
            {
                fontInfo.Italic = this.Italic;
            }
            // This compares array references, not contents, so an equal but separate array is
            // still assigned.
            if (fontInfo.Names != this.Names)
            {
                fontInfo.Names = this.Names;
            }
            if (fontInfo.Overline != this.Overline)
            {
                fontInfo.Overline = this.Overline;
            }
            if (fontInfo.Size != this.Size)
            {
                fontInfo.Size = this.Size;
            }
            if (fontInfo.Strikeout != this.Strikeout)
            {
                fontInfo.Strikeout = this.Strikeout;
            }
            if (fontInfo.Underline != this.Underline)
            {
                fontInfo.Underline = this.Underline;
            }
        }

        internal void CopyFrom(FontInfo fontInfo)
        {
            this.bold = fontInfo.Bold;
            this.italic = fontInfo.Italic;
            this.names = fontInfo.Names;
            this.overline = fontInfo.Overline;
            this.size = fontInfo.Size;
            this.strikeout = fontInfo.Strikeout;
            this.underline = fontInfo.Underline;
        }

        // Properties
        internal bool Bold
        {
            get { return this.bold; }
            set { this.bold = value; }
        }

        internal bool Italic
        {
            get { return this.italic; }
            set { this.italic = value; }
        }

        internal string Name
        {
            get
            {
                // Gives the first of Names, or an empty string when Names is null or has no
                // entries. For example, Names {"Arial", "Verdana"} yields "Arial".
                string[] names = this.Names;
                if ((names != null) && (names.Length != 0))
                {
                    return names[0];
                }
                return string.Empty;
            }
            set
            {
                // Null is handed to Guard.ArgumentNotNull before anything changes.
                Guard.ArgumentNotNull("Name", value);
                // An empty string clears Names to null. Any other value replaces the whole list
                // with that single name, so "Arial" over {"Tahoma", "Verdana"} leaves just
                // {"Arial"}.
                if (value.Length == 0)
                {
                    this.Names = null;
                }
                else
                {
                    this.Names = new string[] { value };
                }
            }
        }

        internal string[] Names
        {
            get { return this.names; }
            set { this.names = value; }
        }

        internal bool Overline
        {
            get { return this.overline; }
            set { this.overline = value; }
        }

        internal FontUnit Size
        {
            get { return this.size; }
            set { this.size = value; }
        }

        internal bool Strikeout
        {
            get { return this.strikeout; }
            set { this.strikeout = value; }
        }

        internal bool Underline
        {
            get { return this.underline; }
            set { this.underline = value; }
        }
    }
}
