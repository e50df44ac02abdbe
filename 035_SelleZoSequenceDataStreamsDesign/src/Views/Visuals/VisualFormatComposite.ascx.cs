/*
 * Edits a composite chart visual as JSON in a code editor: a primary data view name plus a list of
 * tiles, each naming another visual and giving its width. On first load the saved visual is turned
 * into indented JSON by resolving its data view and item references to names. On save the JSON is
 * parsed and the names are resolved back to ids in the data stream, replacing the visual's data
 * view reference and items. Edits are also mirrored into the shared formatter state under
 * "AdvancedFormat", which the base class merges into the format.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using Newtonsoft.Json;
using SelleZo.Sequence.Design.Web.UI.CodeEditor;
using SelleZo.Sequence.Web;
using SelleZo.Sequence.Web.Security;

#endregion

namespace SelleZo.Sequence.DataStreams.Design.Views.Visuals
{
    public class VisualFormatComposite : VisualFormatEditorBase
    {
        protected CodeTextBox AdvancedFormatCodeEditorControl;

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
        }

        #region Page life cycle

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Loads the saved visual only once, so later postbacks keep the text the user has
            // edited.
            if (!this.Initialized)
            {
                LoadCompositeContent();
                this.Initialized = true;
            }
        }

        protected void OnAdvancedFormatCodeEditorChanged(object sender, EventArgs e)
        {
            // Keeps the base class's advanced format in step with the editor text.
            FormatterState.Set("AdvancedFormat", this.AdvancedFormatCodeEditorControl.Text);
        }

        #endregion

        #region Save changes

        public override void SaveTo(Visual visual)
        {
            // Nothing is written while page validation fails.
            if (!this.Page.IsValid)
            {
                return;
            }

            // Empty or whitespace JSON resets the composite to no data view and no items instead
            // of being parsed.
            if (String.IsNullOrWhiteSpace(AdvancedFormatCodeEditorControl.Text))
            {
                ClearCompositeContent(visual);
                return;
            }

            SaveCompositeContent(visual);
        }

        #endregion

        #region Private methods

        private void ClearCompositeContent(Visual visual)
        {
            //reset default values
            var compositeVisual = (CompositeChartVisual)visual;
            // Both the primary view reference and the item list are cleared, which
            // SaveCompositeContent relies on before it rebuilds them.
            compositeVisual.DataViewReference = null;
            compositeVisual.Items.Clear();
        }

        private void LoadCompositeContent()
        {
            //read composite information from saved visual
            var savedCompositeVisual = (CompositeChartVisual)base.Component;

            var savedContent = new CompositePrimaryFormatContent();
            var savedTilesContent = new List<CompositeTileFormatContent>();

            //primary dataview
            savedContent.primaryDataViewName = base.Component.DataStream.DataViews.SingleOrDefault(m => m.Id == savedCompositeVisual.DataViewReference?.ToId)?.Name ?? string.Empty;

            //composite items
            foreach (var item in savedCompositeVisual.Items)
            {
                // Items whose visual no longer exists in the stream are left out of the JSON.
                Visual tileVisual = GetVisualByReferenceId(item.VisualReference.ToId);
                if (tileVisual != null)
                {
                    savedTilesContent.Add(new CompositeTileFormatContent()
                    {
                        width = item.Width,
                        visualName = tileVisual.Name
                    });
                }
            }

            savedContent.tiles = savedTilesContent.ToArray();

            //write to json
            this.AdvancedFormatCodeEditorControl.Text = JsonConvert.SerializeObject(savedContent, Formatting.Indented);
        }

        private void SaveCompositeContent(Visual visual)
        {
            try
            {
                var savedCompositeVisual = (CompositeChartVisual)visual;

                //read json
                var advancedFormatContent = JsonConvert.DeserializeObject<CompositePrimaryFormatContent>(this.AdvancedFormatCodeEditorControl.Text);

                //get dataview by name
                var dataView = base.Component.DataStream.DataViews.SingleOrDefault(m => m.Name == advancedFormatContent.primaryDataViewName);

                //clear current visual
                ClearCompositeContent(visual);

                // An unknown or empty view name leaves an empty reference rather than null.
                savedCompositeVisual.DataViewReference = (dataView == null) ? new DataViewReference() : new DataViewReference(dataView.Id);

                //composite items
                foreach (var item in advancedFormatContent.tiles)
                {
                    // Tile names are matched ignoring case; unmatched names are skipped silently.
                    Visual tileVisual = GetVisualByName(item.visualName);
                    if (tileVisual != null)
                    {
                        savedCompositeVisual.Items.Add(new CompositeVisualItem()
                        {
                            Width = item.width,
                            VisualReference = new VisualReference(tileVisual.Id)
                        });
                    }
                }
            }
            catch
            {
                // Any failure in the block surfaces as this single message; the original exception
                // is not kept as the inner exception.
                throw new Exception("The Json Content is not in a valid format.");
            }
        }

        private Visual GetVisualByName(string visualName)
        {
            // Empty names resolve to no visual without scanning the stream.
            if (string.IsNullOrEmpty(visualName))
                return null;

            return (from visual in base.Component.DataStream.Visuals
                    where Convert.ToBoolean(string.Compare(visual.Name, visualName, true) == 0)
                    select visual).SingleOrDefault();
        }

        private Visual GetVisualByReferenceId(Guid visualReferenceId)
        {
            return (from visual in base.Component.DataStream.Visuals
                    where visual.Id == visualReferenceId
                    select visual).SingleOrDefault();
        }

        #endregion

        #region Sub Class

        /// <summary>
        /// Property names are the JSON keys written by LoadCompositeContent and read by
        /// SaveCompositeContent.
        /// </summary>
        public class CompositePrimaryFormatContent
        {
            public string primaryDataViewName { get; set; }

            public CompositeTileFormatContent[] tiles { get; set; }
        }

        public class CompositeTileFormatContent
        {
            public string width { get; set; }

            public string visualName { get; set; }

        }

        #endregion
    }
}
