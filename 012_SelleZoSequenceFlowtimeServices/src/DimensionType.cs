/*
 * Two-valued enum with explicit codes; the default value, zero, is Specific.
 */
namespace SelleZo.Sequence.Flowtime.Services
{
    public enum DimensionType
    {
        Specific = 0,
        DataSource = 1
    }    
}
