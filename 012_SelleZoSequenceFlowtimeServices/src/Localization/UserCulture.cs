/*
 * A data-contract type that pairs a culture identifier with its display name, both serialized as
 * data members.
 */
using System.Runtime.Serialization;

namespace SelleZo.Sequence.Flowtime.Services.Localization
{
    [DataContract]
    public class UserCulture
    {
        public UserCulture()
        {
        }

        public UserCulture(string culture, string name)
        {
            Culture = culture;
            Name = name;
        }

        [DataMember]
        public string Culture { get; set; }

        [DataMember]
        public string Name { get; set; }
    }
}
