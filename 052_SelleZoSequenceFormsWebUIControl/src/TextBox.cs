/*
 * A text box that adds nothing to its base class. Its attributes attach it to the toolbox, the
 * designer and the forms designer adapter provider, and give it a description.
 */
namespace SelleZo.Sequence.Forms.Web.UI.Controls
{
    using System;
    using System.ComponentModel;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Security.Permissions;
    using System.Drawing;
    using SelleZo.Rad.Web.UI;
    using SelleZo.Sequence.Forms.ComponentModel;

    /// <summary>
    /// The designer types are given as assembly-qualified strings, so they are resolved only when
    /// the design-time assembly can be loaded.
    /// </summary>
    [ToolboxBitmap(typeof(TextBox), "Toolbox.TextBox.png")]
    [Designer("SelleZo.Sequence.Forms.Web.UI.Design.Controls.TextBoxDesigner, SelleZo.Sequence.Forms.Web.UI.Design.v8, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
    [FormElementDesignerProvider("SelleZo.Sequence.Forms.Web.UI.Design.Controls.Adapters.TextBoxDesignerAdapterProvider, SelleZo.Sequence.Forms.Web.UI.Design.v8, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
    [Description("Text Box")]
    public class TextBox : RadTextBox
    {
        public TextBox()
        {
        }
    }
}
