/*
 * Form contract that exposes a dashboard and, through IServiceProvider, other services.
 */
using System;

namespace SelleZo.Sequence.Analytics.Design
{
    internal interface IDashboardItemForm : IServiceProvider
    {
        Dashboard Dashboard { get; }
    }
}
