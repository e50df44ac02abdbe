/*
 * Serializable channels a form view can target: web, mobile or mail.
 */
using System;

namespace SelleZo.Sequence.Forms.Core
{
    [Serializable]
    public enum FormViewTechnology
    {
        Web = 0,

        Mobile = 1,

        Mail = 2
    }
}
