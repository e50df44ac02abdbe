/*
 * A designer control that pairs a check box with two optional links. The owning page calls
 * Initialize to copy a named bool property of the component into the box, and Save to copy it
 * back. Both find the property by PropertyName through TypeDescriptor. Both do nothing when the
 * component, the name or the property is missing. Clicking a link opens its URL through the shell.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// A check box of the wizard pages bound to a boolean property of the control (PropertyName):
    /// Initialize reads the property into the box, Save writes the box back. Under the box, links
    /// open the feature's demo and help pages where ShowDemoLink and ShowMoreInfoLink hold.
    /// </summary>
    public class CheckBoxControl : UserControl
    {
        private readonly CheckBox checkBox;
        private readonly LinkLabel demoLink;
        private readonly LinkLabel moreInfoLink;

        public CheckBoxControl()
        {
            checkBox = new CheckBox();
            demoLink = new LinkLabel();
            moreInfoLink = new LinkLabel();
            // Layout is suspended while the three children are placed, and resumed without an
            // immediate layout pass.
            SuspendLayout();
            checkBox.Location = new Point(0, 0);
            checkBox.AutoSize = true;
            demoLink.Text = "Demo";
            demoLink.AutoSize = true;
            // The links sit in a row 24 pixels below the top, at x 16 and x 60.
            demoLink.Location = new Point(16, 24);
            demoLink.Visible = false;
            // The URL is read at click time, not when the handler is attached, so setting
            // DemoNavigateUrl later still takes effect.
            demoLink.LinkClicked += delegate { Open(DemoNavigateUrl); };
            moreInfoLink.Text = "More info";
            moreInfoLink.AutoSize = true;
            moreInfoLink.Location = new Point(60, 24);
            moreInfoLink.Visible = false;
            moreInfoLink.LinkClicked += delegate { Open(MoreInfoNavigateUrl); };
            Controls.Add(checkBox);
            Controls.Add(demoLink);
            Controls.Add(moreInfoLink);
            ResumeLayout(false);
        }

        /// <summary>
        /// Forwards Text to the inner box and makes it visible in the property browser and
        /// serialized, which UserControl does not do for its Text by default.
        /// </summary>
        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public override string Text
        {
            get { return checkBox.Text; }
            set { checkBox.Text = value; }
        }

        /// <summary>The control's boolean property the box edits.</summary>
        public string PropertyName { get; set; }

        public string DemoNavigateUrl { get; set; }

        public string MoreInfoNavigateUrl { get; set; }

        public bool ShowDemoLink
        {
            get { return demoLink.Visible; }
            set { demoLink.Visible = value; }
        }

        public bool ShowMoreInfoLink
        {
            get { return moreInfoLink.Visible; }
            set { moreInfoLink.Visible = value; }
        }

        public bool Checked
        {
            get { return checkBox.Checked; }
            set { checkBox.Checked = value; }
        }

        private PropertyDescriptor GetProperty(IComponent component)
        {
            // Returns null for a null component, an empty PropertyName, or a name the component
            // lacks, since the collection indexer returns null for an unknown name.
            return component == null || string.IsNullOrEmpty(PropertyName) ? null : TypeDescriptor.GetProperties(component)[PropertyName];
        }

        public void Initialize(IComponent component)
        {
            PropertyDescriptor property = GetProperty(component);
            if (property != null)
            {
                // The property's value must be a bool: another type throws InvalidCastException
                // and a null value throws NullReferenceException on unboxing.
                checkBox.Checked = (bool)property.GetValue(component);
            }
        }

        public void Save(IComponent component)
        {
            PropertyDescriptor property = GetProperty(component);
            // Writes only when the value differs, so SetValue and any change notice it raises
            // happen only on a real change.
            if (property != null && (bool)property.GetValue(component) != checkBox.Checked)
            {
                property.SetValue(component, checkBox.Checked);
            }
        }

        private static void Open(string url)
        {
            // A null or empty URL is ignored, so a visible link without a URL does nothing.
            if (!string.IsNullOrEmpty(url))
            {
                // Starting a process with a URL hands it to the shell, which opens the default
                // browser.
                Process.Start(url);
            }
        }
    }
}
