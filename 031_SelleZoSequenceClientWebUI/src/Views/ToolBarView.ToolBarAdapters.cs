/*
 * Two nested toolbar adapters that differ only in the window class they create, ModalWindow or
 * ModalWindow8. Each shares a RadWindowManager with the toolbar. Construction makes every window
 * already in the manager visible, ProcessToolBar empties the manager before the base processing
 * runs, and each CreateModalWindow call adds one preconfigured modal window. When a window opened
 * for an item with a CommandName closes with an Ok result, it posts that item back, which reaches
 * the item's Click and Command events.
 */
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Client.Utilities;
using SelleZo.Sequence.Client.Web.UI.Controls;
using SelleZo.Sequence.Client.Views;

namespace SelleZo.Sequence.Client.Web.UI.Views
{
    public partial class ToolBarView : Control, INamingContainer, IToolBarUIView
    {
        private partial class ToolBarViewToolBar : ToolBar
        {
            private class ToolBarAdapter7 : ToolBarAdapter
            {
                private ToolBarViewToolBar owner;
                private RadWindowManager windowManager;

                internal ToolBarAdapter7(ToolBarViewToolBar owner, SelleZo.Sequence.UI.Commands.ToolBar toolBar, RadWindowManager windowManager)
                    : base(owner, toolBar)
                {
                    this.owner = owner;
                    this.windowManager = windowManager;
                    foreach (RadWindow window in this.windowManager.Windows)
                    {
                        window.Visible = true;
                    }
                }

                internal override void ProcessToolBar()
                {
                    // Clearing first means the manager holds only the windows added after this
                    // point.
                    this.windowManager.Windows.Clear();
                    base.ProcessToolBar();
                }

                protected override void CreateModalWindow(ToolBarItem item, SelleZo.Sequence.UI.Commands.OpenDialogCommand openDialogCommand, int index)
                {
                    var modalWindow = new ModalWindow();

                    modalWindow.ShowContentDuringLoad = true;
                    modalWindow.ReloadOnShow = true;

                    // The ID comes from the item index written in invariant digits, so index 12
                    // gives tiw12 and distinct indices give distinct IDs.
                    modalWindow.ID = string.Concat("tiw", index.ToString(NumberFormatInfo.InvariantInfo));
                    modalWindow.NavigateUrl = openDialogCommand.Url;
                    // Width and Height arrive as strings such as 400px, and Unit.Parse throws on
                    // text it cannot parse.
                    modalWindow.Width = Unit.Parse(openDialogCommand.Width);
                    modalWindow.Height = Unit.Parse(openDialogCommand.Height);
                    modalWindow.OpenerElementID = item.ClientID;

                    // A right-to-left toolbar gets a right-to-left window through an inline
                    // direction style.
                    if (owner.IsRightToLeft)
                    {
                        modalWindow.Style.Add("direction", "rtl");
                    }

                    // Without a CommandName, closing the window triggers no postback.
                    if (!string.IsNullOrEmpty(item.CommandName))
                    {
                        // The reference posts back to this item with an empty argument, which the
                        // item's RaisePostBackEvent receives.
                        var eventReference = owner.Page.ClientScript.GetPostBackEventReference(item, string.Empty);

                        // The close handler is built as JavaScript text and runs the postback only
                        // when the close argument exists and its dialogResult is exactly 'Ok'; any
                        // other result does nothing.
                        modalWindow.OnClientClose = string.Concat(
                            "function(sender, args) { ",
                            "var result = args.get_argument(); ",
                            "if (result != null && result.dialogResult === 'Ok' ) { ", eventReference, "} ",
                            "}");
                    }

                    this.windowManager.Windows.Add(modalWindow);
                }
            }

            private class ToolBarAdapter8 : ToolBarAdapter
            {
                private ToolBarViewToolBar owner;
                private RadWindowManager windowManager;

                internal ToolBarAdapter8(ToolBarViewToolBar owner, SelleZo.Sequence.UI.Commands.ToolBar toolBar, RadWindowManager windowManager)
                    : base(owner, toolBar)
                {
                    this.owner = owner;
                    this.windowManager = windowManager;
                    foreach (RadWindow window in this.windowManager.Windows)
                    {
                        window.Visible = true;
                    }
                }

                internal override void ProcessToolBar()
                {
                    this.windowManager.Windows.Clear();
                    base.ProcessToolBar();
                }

                protected override void CreateModalWindow(ToolBarItem item, SelleZo.Sequence.UI.Commands.OpenDialogCommand openDialogCommand, int index)
                {
                    // This is identical to ToolBarAdapter7 except that the windows are
                    // ModalWindow8 instances.
                    var modalWindow = new ModalWindow8();

                    modalWindow.ShowContentDuringLoad = true;
                    modalWindow.ReloadOnShow = true;

                    // The IDs follow the same tiw-plus-invariant-index scheme, so index 3 gives
                    // tiw3.
                    modalWindow.ID = string.Concat("tiw", index.ToString(NumberFormatInfo.InvariantInfo));
                    modalWindow.NavigateUrl = openDialogCommand.Url;
                    modalWindow.Width = Unit.Parse(openDialogCommand.Width);
                    modalWindow.Height = Unit.Parse(openDialogCommand.Height);
                    modalWindow.OpenerElementID = item.ClientID;

                    if (owner.IsRightToLeft)
                    {
                        modalWindow.Style.Add("direction", "rtl");
                    }

                    // As in ToolBarAdapter7, an item without a CommandName gets a window with no
                    // close postback.
                    if (!string.IsNullOrEmpty(item.CommandName))
                    {
                        var eventReference = owner.Page.ClientScript.GetPostBackEventReference(item, string.Empty);

                        // The postback fires only when the dialog closes with a dialogResult of
                        // exactly 'Ok'.
                        modalWindow.OnClientClose = string.Concat(
                            "function(sender, args) { ",
                            "var result = args.get_argument(); ",
                            "if (result != null && result.dialogResult === 'Ok' ) { ", eventReference, "} ",
                            "}");
                    }

                    this.windowManager.Windows.Add(modalWindow);
                }
            }
        }
    }
}
