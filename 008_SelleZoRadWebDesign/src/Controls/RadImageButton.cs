using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// A button of the design dialogs drawn with images: the picture named by BackgroundImageSrc,
    /// and those named by HoverImageSrc under the mouse, ClickImageSrc while pressed and
    /// DisabledImageSrc when disabled. A name is looked up among this assembly's embedded
    /// resources (by the end of the resource name); where no image is found the button shows its
    /// text as a plain button does.
    /// </summary>
    public class RadImageButton : Button
    {
        private string backgroundImageSrc;
        private bool hovered;
        private bool pressed;

        [DefaultValue(null)]
        public string BackgroundImageSrc
        {
            get { return backgroundImageSrc; }
            set
            {
                backgroundImageSrc = value;
                UpdateImage();
            }
        }

        [DefaultValue(null)]
        public string HoverImageSrc { get; set; }

        [DefaultValue(null)]
        public string ClickImageSrc { get; set; }

        [DefaultValue(null)]
        public string DisabledImageSrc { get; set; }

        /// <summary>The image of an embedded resource whose name ends with the given name, or null.</summary>
        internal static Image LoadImage(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            Assembly assembly = typeof(RadImageButton).Assembly;
            foreach (string resource in assembly.GetManifestResourceNames())
            {
                if (resource.EndsWith("." + name, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(resource, name, StringComparison.OrdinalIgnoreCase))
                {
                    using (Stream stream = assembly.GetManifestResourceStream(resource))
                    {
                        return stream == null ? null : new Bitmap(stream);
                    }
                }
            }
            return null;
        }

        /// <summary>The image name for the button's state.</summary>
        internal string CurrentImageSrc
        {
            get
            {
                if (!Enabled && !string.IsNullOrEmpty(DisabledImageSrc))
                {
                    return DisabledImageSrc;
                }
                if (pressed && !string.IsNullOrEmpty(ClickImageSrc))
                {
                    return ClickImageSrc;
                }
                if (hovered && !string.IsNullOrEmpty(HoverImageSrc))
                {
                    return HoverImageSrc;
                }
                return BackgroundImageSrc;
            }
        }

        private void UpdateImage()
        {
            Image image = LoadImage(CurrentImageSrc);
            if (image != null)
            {
                Image = image;
            }
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            hovered = true;
            UpdateImage();
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            hovered = false;
            pressed = false;
            UpdateImage();
            base.OnMouseLeave(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            pressed = true;
            UpdateImage();
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            pressed = false;
            UpdateImage();
            base.OnMouseUp(e);
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            UpdateImage();
            base.OnEnabledChanged(e);
        }
    }
}
