/*
 * Event data carrying a single settable path of a packaged item.
 */
using System;

namespace SelleZo.Sequence.Deployment
{
    sealed class DeploymentPackageEventArgs : EventArgs
    {
        public string PackagedItemPath { get; set; }
    }
}
