/*
 * Computes a trigger's first run time, then each next run from the previous one.
 */
namespace SelleZo.Sequence.Jobs
{
    using System;

    internal interface ITriggerStrategy
    {
        DateTime GetFirstRunTime();
        DateTime GetNextRunTime(DateTime lastRunTime);
    }
}
