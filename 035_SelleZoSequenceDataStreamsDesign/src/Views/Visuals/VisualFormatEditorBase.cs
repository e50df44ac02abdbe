/*
 * Common base for visual format editors: it subscribes to the editor's query changes, keeps a
 * formatter state dictionary inside the editor's state, and merges user-written advanced JSON into
 * a generated format. Derived editors override the handlers, SaveTo and Format, and fill
 * FormatterState; MergeAdvancedFormat reads the "AdvancedFormat" entry back from it.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Web.UI;
using SelleZo.Sequence.Design.Web.UI;
using Newtonsoft.Json.Linq;

#endregion

namespace SelleZo.Sequence.DataStreams.Design.Views.Visuals
{
    public abstract class VisualFormatEditorBase : VisualComponentDesignerView, IVisualFormatterEditor
    {
        #region Page Lifecycle

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Subscribed in OnInit so derived overrides of OnEditorQueryChanged receive query
            // changes.
            this.Editor.QueryChanged += OnEditorQueryChanged;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
        }

        #endregion

        #region Event handlers

        protected virtual void FormatPropertyChanged(object sender, EventArgs e)
        {
        }

        #endregion

        #region Handling/Merging the Advanced Format as a Virtual format

        protected virtual JObject MergeAdvancedFormat(JObject format)
        {
            try
            {
                // A missing "AdvancedFormat" key makes the indexer throw, and the empty catch then
                // returns the format unmerged, as it does for text that is not valid JSON.
                if (!string.IsNullOrEmpty(FormatterState["AdvancedFormat"]))
                {
                    JObject advFormat = JObject.Parse(FormatterState["AdvancedFormat"]);
                    // Advanced values override same-named properties; arrays are unioned, so
                    // ["a","b"] merged with ["b","c"] gives ["a","b","c"].
                    format.Merge(advFormat, new JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Union });
                }
            }
            catch (Exception)
            {
            }

            return format;
        }

        #endregion

        #region Common functionality

        public override void SaveTo(Visual component)
        {
        }

        protected virtual void OnEditorQueryChanged(object sender, EventArgs e)
        {
        }

        protected IDictionary<string, dynamic> FormatterState
        {
            get
            {
                // Created lazily on first access and stored in the editor's state, so every editor
                // using the same Editor shares one dictionary.
                if (Editor.State["FormatterState"] == null)
                {
                    Editor.State["FormatterState"] = new Dictionary<string, object>();
                }

                return Editor.State["FormatterState"] as Dictionary<string, object>;
            }
            set
            {
                Editor.State["FormatterState"] = value;
            }
        }

        protected virtual bool AdvancedOptions
        {
            get
            {
                // Stored in view state under "AdvancedOptions", with false passed as the fallback
                // value.
                return this.ViewState.Get("AdvancedOptions", false);
            }
            set
            {
                this.ViewState.Set("AdvancedOptions", value);
            }
        }

        /// <summary>
        /// Defaults to an empty string; derived editors override it to expose their format through
        /// IVisualFormatterEditor.
        /// </summary>
        protected virtual string Format => String.Empty;

        string IVisualFormatterEditor.Format => this.Format;

        #endregion
    }
}
