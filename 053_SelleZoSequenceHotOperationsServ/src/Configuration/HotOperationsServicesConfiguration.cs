using SelleZo.Sequence.Flowtime.Services.Configuration;

namespace SelleZo.Sequence.HotOperations.Services.Configuration
{
    /// <summary>
    /// The configuration the hot operations services read their "ft/&lt;service&gt;" sections from:
    /// the Flowtime services' configuration of the same name (the shared "Services" file, and the
    /// named file layered over it).
    /// </summary>
    public class HotOperationsServicesConfiguration : ServicesConfiguration
    {
        public HotOperationsServicesConfiguration(string name)
            : base(name)
        {
        }
    }
}
