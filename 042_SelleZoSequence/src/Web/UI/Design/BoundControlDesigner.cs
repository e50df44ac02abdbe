/*
 * Empty designer for bound controls; all behaviour comes from DataControlExtenderDesigner.
 */
namespace SelleZo.Sequence.Web.UI.Design
{
    public class BoundControlDesigner : DataControlExtenderDesigner
    {

    }
}
