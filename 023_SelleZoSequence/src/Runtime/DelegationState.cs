/*
 * Reset is 0, so in this Flags enum it is the absence of Set, and HasFlag(Reset) is true for every
 * value.
 */
using System;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Runtime
{
    [ Flags ]    
    public enum DelegationState
    {
        Set = 1,
        Reset = 0
    }
}
