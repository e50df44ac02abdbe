/*
 * Once the engine service has started, it adds the resource manager named "HotOperations" under
 * "Sequence\HotOperations" to the list collected whenever RsManager initializes.
 */
using SelleZo.Sequence.Flowtime.Services.Localization;
using SelleZo.Sequence.HotOperations;
using SelleZo.Sequence.Runtime;
using System;
using System.Collections.Generic;

namespace SelleZo.Sequence.HotOperations.Services
{
    public class HotOperationEngineService : WorkflowEngineService
    {
        protected override void OnStarted()
        {
            base.OnStarted();
            RsManager.Initializing += OnRsManagerInitializing;
        }

        private static void OnRsManagerInitializing(object sender, EventArgs e)
        {
            // The event sender is expected to be the List<ResourceManager> being collected; the
            // new manager is appended to it.
            var pnRoutingResourceManager = Current.Engine.GetService<IResourceManagerProvider>().GetResourceManager(
                "HotOperations",
                "Sequence\\HotOperations");

            (sender as List<System.Resources.ResourceManager>).Add(pnRoutingResourceManager);
        }
    }
}
