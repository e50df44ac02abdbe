/*
 * Wraps a Rad stylesheet manager whose version is chosen at init, and lets property setters run
 * before the wrapped control exists. Setters go through Set, which applies them at once when the
 * adapter exists and queues them otherwise. OnInit creates the adapter, replays the queue in order
 * and adds the manager control as a child. The V7 and V8 adapters expose the same two members over
 * a styleSheetManager field that each creates in its constructor.
 */
namespace SelleZo.Sequence.Client.Web.UI.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Web.UI;
    using SelleZo.Rad.Web.UI;
    using SelleZo.Sequence.Client.Web.Utils;

    [ParseChildren(true)]
    public class StyleSheetManagerAdapter : System.Web.UI.Control
    {
        private IRadStyleSheetManagerAdapter adapter;
        /// <summary>
        /// Setter calls made before OnInit, such as those from markup, wait here; they are replayed
        /// once, and the list is never emptied.
        /// </summary>
        private readonly List<Action> setActions = new List<Action>();

        public bool EnableStyleSheetCombine
        {
            // Reads the adapter directly, so OnInit must have run first.
            get { return adapter.EnableStyleSheetCombine; }
            set
            {
                Set(() => adapter.EnableStyleSheetCombine = value);
            }
        }

        private void Set(Action action)
        {
            if (adapter != null)
            {
                action.Invoke();
            }
            else
            {
                setActions.Add(action);
            }
        }
         
        protected override void OnInit(EventArgs e)
        {
            adapter = CreateStyleSheetManagerAdapter();

            foreach (Action action in setActions)
            {
                action.Invoke();
            }

            base.OnInit(e);

            Controls.Add(adapter.StyleSheetManager);
        }

        private IRadStyleSheetManagerAdapter CreateStyleSheetManagerAdapter()
        {
            var version = Page;
            // Version 7 is used only when the compatibility-level key is in Page.Items and the
            // page reports version 7; a missing key or any other version gives V8.
            return (Page.Items.Contains("SelleZo.Sequence.Forms.Web.UI.FormControl.CompatibilityLevel") && (version.GetRadControlsVersion() == 7))
                ? (IRadStyleSheetManagerAdapter)new RadStyleSheetManagerV7Adapter()
                : new RadStyleSheetManagerV8Adapter();
        }
    }

    internal partial class RadStyleSheetManagerV7Adapter : IRadStyleSheetManagerAdapter
    {
        public System.Web.UI.Control StyleSheetManager
        {
            get { return styleSheetManager; }
        }

        public bool EnableStyleSheetCombine
        {
            get
            {
                return styleSheetManager.EnableStyleSheetCombine;
            }
            set
            {
                styleSheetManager.EnableStyleSheetCombine = value;
            }
        }

        public RadStyleSheetManagerV7Adapter()
        {
            styleSheetManager = new RadStyleSheetManager();
        }
    }

    internal partial class RadStyleSheetManagerV8Adapter : IRadStyleSheetManagerAdapter
    {
        public System.Web.UI.Control StyleSheetManager
        {
            get { return styleSheetManager; }
        }

        public bool EnableStyleSheetCombine
        {
            get
            {
                return styleSheetManager.EnableStyleSheetCombine;
            }
            set
            {
                styleSheetManager.EnableStyleSheetCombine = value;
            }
        }

        public RadStyleSheetManagerV8Adapter()
        {
            styleSheetManager = new RadStyleSheetManager();
        }
    }
}
