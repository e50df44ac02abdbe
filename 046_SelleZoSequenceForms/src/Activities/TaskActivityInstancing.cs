/*
 * Byte-sized, serializable choice between single and multiple task instancing, with each value
 * tagged by a description resource key.
 */
using System;
using SelleZo.Sequence.Forms.ComponentModel;

namespace SelleZo.Sequence.Forms.Activities
{
    [Serializable]
    public enum TaskActivityInstancing : byte
    {
        [RsDescription("CmTaskActivityInstancingSingleInstancing")]
        SingleInstancing = 0,

        [RsDescription("CmTaskActivityInstancingMultipleInstancing")]
        MultipleInstancing = 1,
    }
}
