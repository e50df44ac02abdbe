/*
 * Internal interface that exposes a single read-only MethodDefinition through Method.
 */
namespace SelleZo.Sequence.Dynamic.Data
{
    #region IDataSourceExpressionNormalizerHelper Interface
    interface IDataSourceExpressionNormalizerHelper
    {
        MethodDefinition Method { get; }
    }
    #endregion
}
