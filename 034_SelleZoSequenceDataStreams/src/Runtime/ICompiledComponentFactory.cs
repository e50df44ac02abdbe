/*
 * Creates one factory component of type T, a dashboard filter factory component.
 */
namespace SelleZo.Sequence.DataStreams.Runtime
{
    internal interface ICompiledComponentFactory<T> where T : IDashboardFilterFactoryComponent
    {
        T CreateFactoryComponent();
    }
}
