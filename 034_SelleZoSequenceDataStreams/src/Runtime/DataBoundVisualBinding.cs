/*
 * Base class for visual bindings that need a data translator and a visual formatter. It holds the
 * visual descriptor and resolves each binding through a factory taken from the descriptor's
 * services. Each binding is created on its first access and then cached for the life of the
 * binding.
 */
using SelleZo.Sequence.DataStreams.ComponentModel;
using SelleZo.Sequence.Utility;
using System;

namespace SelleZo.Sequence.DataStreams.Runtime
{
    internal abstract class DataBoundVisualBinding
    {
        Lazy<ITranslatorBinding> translatorBinding;
        Lazy<IVisualFormatterBinding> formatterBinding;

        protected DataBoundVisualBinding(VisualDescriptor visualDescriptor)
        {
            Guard.ArgumentNotNull(nameof(visualDescriptor), visualDescriptor);
            this.VisualDescriptor = visualDescriptor;
            // With ExecutionAndPublication, concurrent first accesses create only one binding.
            // Lazy also caches an exception thrown by the factory, so later accesses rethrow it
            // instead of retrying.
            this.translatorBinding = new Lazy<ITranslatorBinding>(() => this.CreateTranslatorBinding(), System.Threading.LazyThreadSafetyMode.ExecutionAndPublication);
            this.formatterBinding = new Lazy<IVisualFormatterBinding>(() => this.CreateFormat(), System.Threading.LazyThreadSafetyMode.ExecutionAndPublication);
        }

        protected VisualDescriptor VisualDescriptor { get; }

        protected ITranslatorBinding TranslatorBinding => this.translatorBinding.Value;

        protected IVisualFormatterBinding FormatterBinding => this.formatterBinding.Value;

        private IVisualFormatterBinding CreateFormat()
        {
            // The factory gets the whole descriptor and decides which formatter binding fits the
            // visual.
            return this.VisualDescriptor.GetService<IVisualFormatterBindingFactory>().CreateBinding(this.VisualDescriptor);
        }

        private ITranslatorBinding CreateTranslatorBinding()
        {
            return this.VisualDescriptor.GetService<ITranslatorBindingFactory>().CreateBinding(this.VisualDescriptor);
        }
    }
}
