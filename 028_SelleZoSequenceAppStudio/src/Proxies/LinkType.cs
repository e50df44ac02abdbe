/*
 * Values 1 to 3 match the success, failure and normal kinds LinkPropertiesDetails uses.
 */
namespace SelleZo.Sequence.AppStudio.Proxies
{
    public enum LinkType
    {
        Success = 1,
        Failure = 2,
        Normal = 3
    }
}
