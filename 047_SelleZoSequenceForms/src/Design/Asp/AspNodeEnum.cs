/*
 * Two internal enums for ASP markup nodes: one gives where a node goes relative to another, and
 * the other gives what kind of node it is.
 */
using System.Diagnostics.CodeAnalysis;

namespace SelleZo.Sequence.Forms.Design.Asp
{
    [SuppressMessage("Microsoft.Design", "CA1008:EnumsShouldHaveZeroValue", Justification = "Published in 4814a")]
    internal enum AspNodeLocation
    {
        /// <summary>
        /// Values 0 to 5 match ClientFormElementLocation name for name, so a cast between the two
        /// keeps the position.
        /// </summary>
        Before = 0,
        After = 1,
        First = 2,
        Last = 3,
        FirstChild = 4,
        LastChild = 5
    }

    [SuppressMessage("Microsoft.Design", "CA1008:EnumsShouldHaveZeroValue", Justification = "Published in 4814a")]
    internal enum AspNodeType
    {
        /// <summary>
        /// None is the zero value, so a default AspNodeType has no kind.
        /// </summary>
        None = 0,
        Document = 1,
        Text = 2,
        Directive = 3,
        Include = 4,
        Comment = 5,
        CodeExpression = 6,
        DataBindingExpression = 7,
        Code = 8,
        Element = 9,
        EndElement = 10,
        Control = 11,
        Script = 12
    }
}
