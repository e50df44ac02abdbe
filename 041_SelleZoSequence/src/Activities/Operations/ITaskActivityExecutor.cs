/*
 * Pairs the fetch and return task operations, each with its own Can check.
 */
namespace SelleZo.Sequence.Activities.Operations
{
    public interface ITaskActivityExecutor
    {
        bool CanFetch();
        void Fetch();

        bool CanReturn();
        void Return();
    }
}
