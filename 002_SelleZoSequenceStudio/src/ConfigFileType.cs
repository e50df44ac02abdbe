/*
 * Names the two configuration file kinds, web and application, with fixed numeric values.
 */
namespace SelleZo.Sequence.Studio
{
    public enum ConfigFileType
    {
        WebConfig = 0,
        AppConfig = 1
    }
}
