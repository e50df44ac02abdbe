/*
 * Gives IPrepareViewSettings short Prepare calls that fill in view settings, either with a given
 * service provider or with the workflow runtime engine.
 */
using System;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Views;

namespace SelleZo.Sequence.Flowtime.Services.Views
{
    public static class ViewRequestExtensions
    {
        public static void Prepare(this IPrepareViewSettings preperer, ViewSettings settings, IServiceProvider provider)
        {
            preperer.PrepareViewSettings(settings, provider);
        }

        public static void Prepare(this IPrepareViewSettings preperer, ViewSettings settings)
        {
            // The engine is cast to IServiceProvider, so this overload throws if the engine does
            // not implement it.
            preperer.Prepare(settings, (IServiceProvider)WorkflowRuntime.Engine);
        }
    }
}
