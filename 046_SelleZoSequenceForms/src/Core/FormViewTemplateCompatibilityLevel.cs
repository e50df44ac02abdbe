/*
 * Compatibility levels of a form view template, with each value tagged by a description resource
 * key.
 */
using SelleZo.Sequence.Forms.ComponentModel;

namespace SelleZo.Sequence.Forms.Core
{
    public enum FormViewTemplateCompatibilityLevel
    {
        [RsDescription("FormViewTemplateCompatibilityLevelV7")]
        V7 = 0,

        [RsDescription("FormViewTemplateCompatibilityLevelV8")]
        V8 = 1,
    }
}
