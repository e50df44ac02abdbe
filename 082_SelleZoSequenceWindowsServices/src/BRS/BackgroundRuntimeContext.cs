/*
 * Wraps one background runtime service reference given at construction and exposes it read-only,
 * so it cannot be swapped later.
 */
namespace SelleZo.Sequence.WindowsServices.BRS
{
    public class BackgroundRuntimeContext
    {
        private IBackgroundRuntimeService instance;

        public BackgroundRuntimeContext(IBackgroundRuntimeService instance)
        {
            this.instance = instance;
        }

        public IBackgroundRuntimeService Instance
        {
            get
            {
                return this.instance;
            }
        }
    }
}
