using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SelleZo.Sequence.DataStreams.Runtime
{
    /// <summary>
    /// Represents the base class for the visualization formatters used to compose the raw data visualization.
    /// </summary>
    /// <typeparam name="T">A class derived from VisualFormatter.</typeparam>
    internal abstract class VisualFormatterContent<T> : IRawObject where T : VisualFormatter
    {
        /// <summary>
        /// Stores only references; the request is read when WriteTo runs.
        /// </summary>
        protected VisualFormatterContent(T visualFormatter, string skin, IRequest request)
        {
            this.VisualFormatter = visualFormatter;
            this.Skin = skin;
            this.Request = request;
        }

        protected T VisualFormatter { get; }

        protected string Skin { get; }

        protected IRequest Request { get; }

        /// <summary>
        /// Serializes the visualization data.
        /// </summary>
        /// <param name="writer">The writer instance used to serialize the visualization data.</param>
        public abstract void WriteTo(IRawObjectWriter writer);

        /// <summary>
        /// Merges the current format settings that are in Json format with the user-defined settings
        /// </summary>
        /// <param name="currentFormat">The current format setting for the visualization</param>
        protected virtual void MergeAdvancedFormatting(JObject currentFormat)
        {
            // No advanced format means the generated format is left untouched.
            if (string.IsNullOrEmpty(this.VisualFormatter.AdvancedFormat)) return;

            try
            {
                // User JSON overrides matching properties. Arrays are unioned, so equal items are
                // not duplicated. For example, [1,2] merged with [2,3] gives [1,2,3].
                JObject userDefinedFormat = JObject.Parse(this.VisualFormatter.AdvancedFormat);
                currentFormat.Merge(userDefinedFormat, new JsonMergeSettings() {
                    MergeArrayHandling = MergeArrayHandling.Union
                });
            }
            catch
            {
            }
        }
    }
}
