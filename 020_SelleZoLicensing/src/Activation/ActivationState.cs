/*
 * Activation states a license can be in.
 */
namespace SelleZo.Licensing.Activation
{
    using System.Xml.Serialization;

    public enum ActivationState
    {
        Preactivated,
        Activated,
        Deactivated
    }
}
