/*
 * Internal contract grouping a reader, a binder and a method view, plus SetCurrent.
 */
namespace SelleZo.Sequence.Dynamic.Data
{
    interface IMethodDataResult
    {
        IMethodDataReader Reader { get; }
        MethodBinder Binder { get; }
        MethodView Method { get; }

        void SetCurrent(object instance);
    }
}
