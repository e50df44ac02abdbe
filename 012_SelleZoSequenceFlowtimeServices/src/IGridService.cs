/*
 * Grid contract that pairs a column set with the data a ListViewRequest returns as a ViewResponse.
 */
using SelleZo.Sequence.Flowtime.Services.Views;

namespace SelleZo.Sequence.Flowtime.Services
{
    public interface IGridService
    {
        ViewColumnsCollection GetColumns();
        ViewResponse GetData(ListViewRequest request);
    }
}
