using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.DataStreams.ComponentModel;
using SelleZo.Sequence.DataStreams.Runtime;
using SelleZo.Sequence.Internal;

namespace SelleZo.Sequence.DataStreams
{
    /// <summary>
    /// Represents a visual instance.
    /// </summary>
    [Serializable]
    [DataContract]
    [Category("Visuals")]
    [ComponentController(typeof(ChartVisualBinding),
            typeof(IVisualBinding)
        )]
    [ComponentController("SelleZo.Sequence.DataStreams.Design.Runtime.DesigntimeChartVisualBinding, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1",
            "SelleZo.Sequence.DataStreams.Design.Runtime.IDesigntimeVisualBinding, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1"
        )]
    [VisualMetadata]
    [Designer("SelleZo.Sequence.DataStreams.Design.Web.Visuals.VisualWebDesigner, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(IWebDesigner))]
    public abstract class Visual : DataStreamElement, IPersistedWorkflowElement, IVisualComponent
    {
        #region Constructors

        /// <summary>
        /// Protected because only concrete chart classes below are created; each supplies its own
        /// metadata and formatter attributes.
        /// </summary>
        protected Visual() { }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        /// <value>
        /// The id of the visual.
        /// </value>
        public Guid Id
        {
            // Settable publicly, unlike Tile.Id, so callers can assign a known id; Init fills it
            // only while it is still Guid.Empty.
            get { return Get<Guid>("Id"); }
            set { Set("Id", value); }
        }
        
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name of the visual.
        /// </value>
        [VisualNameValidationRule]
        public string Name
        {
            get { return Get<string>("Name"); }
            set { Set("Name", value); }
        }

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>
        /// The title of the visual.
        /// </value>
        public string Title
        {
            get { return Get<string>("Title"); }
            set { Set("Title", value); }
        }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>
        /// The description of the visual.
        /// </value>
        public string Description
        {
            get { return Get<string>("Description"); }
            set { Set("Description", value); }
        }
        
        /// <summary>
        /// Gets or sets the type of the content.
        /// </summary>
        /// <value>
        /// The type of the content.
        /// </value>
        public string ContentType
        {
            get { return Get<string>("ContentType"); }
            set { Set("ContentType", value); }
        }

        /// <summary>
        /// Gets or sets the content.
        /// </summary>
        /// <value>
        /// The content.
        /// </value>
        public string Content
        {
            get { return Get<string>("Content"); }
            set { Set("Content", value); }
        }

        /// <summary>
        /// Gets or sets the data view reference.
        /// </summary>
        /// <value>
        /// The data view reference.
        /// </value>
        public DataViewReference DataViewReference
        {
            get { return Get<DataViewReference>("DataViewReference"); }
            set { Set("DataViewReference", value); }
        }

        /// <summary>
        /// Gets or sets the KPI reference.
        /// </summary>
        /// <value>
        /// The KPI reference.
        /// </value>
        public KpiReference KpiReference
        {
            get { return Get<KpiReference>("KpiReference"); }
            set { Set("KpiReference", value); }
        }

        /// <summary>
        /// Gets or sets the translator.
        /// </summary>
        /// <value>
        /// The translator.
        /// </value>
        public VisualTranslator Translator
        {
            // Stored under the key "VisualTranslator", not the property name, so serialized data
            // and any code reading by key must use that key.
            get { return Get<VisualTranslator>("VisualTranslator"); }
            set { Set("VisualTranslator", value); }
        }

        /// <summary>
        /// Gets or sets the formatter.
        /// </summary>
        /// <value>
        /// The formatter.
        /// </value>
        public VisualFormatter Formatter
        {
            // Stored under the key "VisualFormatter", not "Formatter"; renaming the key would stop
            // stored formatters from loading.
            get { return Get<VisualFormatter>("VisualFormatter"); }
            set { Set("VisualFormatter", value); }
        }

        /// <summary>
        /// Gets the data stream..
        /// </summary>
        /// <value>
        /// The data stream.
        /// </value>
        internal DataStream DataStream { get { return Parent as DataStream; } }

        #endregion 
        
        /// <summary>
        /// Runs after base.Init so values already loaded are checked before defaults are applied.
        /// </summary>
        protected override void Init()
        {
            base.Init();

            // Only an empty id is replaced; a loaded visual keeps its id so tiles referencing it
            // by Visual still resolve.
            if (Id == Guid.Empty)
            {
                Set("Id", Guid.NewGuid());
            }

            // A formatter already set or loaded is never overwritten; the default applies only
            // when none exists.
            if (Formatter == null)
            {
                // Inherited attributes count, and the first found is used; a subclass with no
                // VisualFormatter attribute keeps a null Formatter.
                var attr = GetType().GetCustomAttributes(typeof(VisualFormatterAttribute), true).Cast<VisualFormatterAttribute>().FirstOrDefault();
                if (attr != null)
                {
                    // The formatter type needs a public parameterless constructor and must derive
                    // from VisualFormatter, or this line throws.
                    Formatter = (VisualFormatter)Activator.CreateInstance(attr.VisualFormatterType);
                }
            }
        }
    }
}
