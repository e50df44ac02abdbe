/*
 * Internal enum with one member, server, which is also its zero value.
 */
namespace SelleZo.Sequence.Forms.Design.Intellisense
{
    internal enum runat
    {
        server
    }
}
