/*
 * Builds key/value collections of localized strings, with each key looked up through RsManager.
 * RsCollection's value inspection puts the key itself in place of a null or empty translation.
 */
namespace SelleZo.Sequence.Flowtime.Services.Localization
{
    internal static class LocalizationProvider
    {
        private static readonly object lockObj = new object();

        private static UserCulture[] cultures;

        internal static string GetString(string key)
        {
            return RsManager.GetString(key);
        }

        /// <summary>
        /// Adds the keys in array order, each resolved by its own lookup, so an empty array gives
        /// an empty collection.
        /// </summary>
        internal static RsCollection GetStrings(string[] keys)
        {
            var coll = new RsCollection();
            foreach (var key in keys)
            {
                coll.Add(key);
            }
            return coll;
        }
    }

    [System.Serializable]
    public class RsCollection : PropertyBag<string, string>
    {
        public RsCollection() : base() { }

        public void Add(string key)
        {
            Add(key, LocalizationProvider.GetString(key));
        }

        /// <summary>
        /// An empty resource string would otherwise show up blank, so the key is returned as a
        /// readable fallback.
        /// </summary>
        protected override object ValueInspector(string key, string val)
        {
            if (string.IsNullOrEmpty(val))
                return key;

            return base.ValueInspector(key, val);
        }
    }
}
