/*
 * EntityDataSource offered as a form toolbox control with no members of its own. Its attributes
 * only attach a toolbox bitmap, a markup template, a designer adapter provider and a validation
 * provider, the last two named by assembly-qualified type strings.
 */
using System;
using System.Web.UI;

using SelleZo.Sequence.Forms.ComponentModel;
using SelleZo.Sequence.ComponentModel;
namespace SelleZo.Sequence.Forms.Web.UI.Controls
{
    [global::System.Drawing.ToolboxBitmap(typeof(DataSource), "Toolbox.DataSource.png")]
    [ToolboxData("<{0}:DataSource runat=\"server\"></{0}:DataSource>")]
    [FormElementDesignerProvider("SelleZo.Sequence.Forms.Web.UI.Design.Controls.Adapters.DataSourceDesignerAdapterProvider, SelleZo.Sequence.Forms.Web.UI.Design.v8, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]

    [global::SelleZo.Sequence.ComponentModel.ValidationProvider("SelleZo.Sequence.ComponentModel.DataSourceValidationProvider, SelleZo.Sequence.Forms.Validation, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
          
    public class DataSource : SelleZo.Sequence.Web.UI.EntityDataSource
    {
      
    }
}
