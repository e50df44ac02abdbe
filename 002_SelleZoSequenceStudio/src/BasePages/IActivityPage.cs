/*
 * Lets a page expose the activity it works on, typed to an Activity subclass.
 */
namespace SelleZo.Sequence.Studio.BasePages
{
    public interface IActivityPage<T> where T : Activity
    {
        T Activity { get; }
    }
}
