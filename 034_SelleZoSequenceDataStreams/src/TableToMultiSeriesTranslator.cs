/*
 * Declares a serializable visual translator registered with a web designer, a runtime binding type
 * and a design-time binding named by string. Its settings are two collections, categories and
 * datasets, held in the base class's property store.
 */
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.DataStreams.ComponentModel;
using System;

namespace SelleZo.Sequence.DataStreams
{
    using Contracts;
    using Runtime;

    [Serializable]
    [System.ComponentModel.Designer("SelleZo.Sequence.DataStreams.Design.Web.Visuals.TableToMultiSeriesTranslatorDesigner, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(global::SelleZo.Sequence.ComponentModel.IWebDesigner))]
    [ComponentController(typeof(global::SelleZo.Sequence.DataStreams.Runtime.TableToMultiSeriesTranslatorBinding), typeof(ITranslatorBinding))]
    [ComponentController("SelleZo.Sequence.DataStreams.Design.Runtime.DesigntimeTableToMultiSeriesTranslatorBinding, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", "SelleZo.Sequence.DataStreams.Design.Runtime.IDesigntimeTranslatorBinding, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
    public sealed class TableToMultiSeriesTranslator : VisualTranslator
    {
        /// <summary>
        /// Fetched through GetOrCreate under the key "Categories". There is no setter, so callers
        /// edit the returned collection in place.
        /// </summary>
        public TranslatorCategoryPropertyCollection Categories
        {
            get
            {
                return GetOrCreate<TranslatorCategoryPropertyCollection>("Categories");
            }
        }

        /// <summary>
        /// Same pattern, keyed by "Datasets".
        /// </summary>
        public TranslatorDatasetPropertyCollection Datasets
        {
            get
            {
                return GetOrCreate<TranslatorDatasetPropertyCollection>("Datasets");
            }
        }
    }
}
