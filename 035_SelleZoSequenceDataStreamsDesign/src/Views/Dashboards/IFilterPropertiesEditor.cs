/*
 * A filter properties editor holds a FilterProperties value and registers option editors, each of
 * which offers an UpdateProperties call.
 */
namespace SelleZo.Sequence.DataStreams.Design.Views.Dashboards
{
    interface IFilterPropertiesEditor
    {
        FilterProperties FilterProperty { get; set; }

        void RegisterFilterPropertiesEditor(IFilterPropertiesOptionEditor editor);
    }

    interface IFilterPropertiesOptionEditor
    {
        void UpdateProperties();
    }
}
