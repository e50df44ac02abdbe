/*
 * Immutable record pairing a mask string with a readable description and a sample of matching
 * data. All three values are fixed at construction and exposed only through read-only properties.
 */
namespace SelleZo.Rad.Web.Design
{
    internal class Descriptor
    {
        private string _value;
        private string _description;
        private string _sample;

        public Descriptor(string value, string description, string sample)
        {
            _value = value;
            _description = description;
            _sample = sample;
        }

        public string Value
        {
            get { return _value; }
        }

        public string Description
        {
            get { return _description; }
        }

        public string Sample
        {
            get { return _sample; }
        }
    }
}
