/*
 * Internal contract that yields a ToolboxService for a designer host, either with no id or for a
 * given toolbox id.
 */
using System;
using System.ComponentModel.Design;
using SelleZo.Sequence.Design.Web.UI.Shell;

namespace SelleZo.Sequence.Forms.Design
{
    internal interface IToolboxServiceProvider
    {
        ToolboxService GetToolboxService(IDesignerHost designerHost);
        ToolboxService GetToolboxService(IDesignerHost designerHost, String toolboxId);
    }
}
