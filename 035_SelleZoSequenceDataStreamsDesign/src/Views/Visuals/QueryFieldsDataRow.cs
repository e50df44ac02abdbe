/*
 * One field entry of a query: its name, its aggregate function, its render setting, and flags for
 * grouping, aggregation and validity.
 */
using System;

namespace SelleZo.Sequence.DataStreams.Design.Views.Visuals
{
    [Serializable]
    public class QueryFieldsDataRow
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Render { get; set; }
        public string Function { get; set; }
        public bool Aggregated { get; set; }
        public bool? Grouping { get; set; }
        public bool Valid { get; set; }

        /// <summary>
        /// Aggregated rows use "Key" for a named grouping row and the function alone for Count.
        /// Other named rows join the title-cased function and name, and blank rows get empty.
        /// Non-aggregated rows use Name unchanged.
        /// </summary>
        public string Alias
        {
            get
            {
                if (Aggregated)
                    return Grouping == true && !string.IsNullOrEmpty(Name) ? "Key" :
                        string.Equals(Function, "Count", StringComparison.OrdinalIgnoreCase) ?
                            Function.ToTitleCase() : string.IsNullOrEmpty(Name) ? string.Empty :
                                $"{Function.ToTitleCase()}{Name.ToTitleCase()}";

                return Name;
            }
        }        

        /// <summary>
        /// Aggregated rows show a title-cased name for grouping rows and "Count" for Count. Other
        /// named rows show "Name (Function)".
        /// </summary>
        public string Label
        {
            get
            {
                if (Aggregated)
                    return Grouping == true ? Name.ToTitleCase() :
                        string.Equals(Function, "Count", StringComparison.OrdinalIgnoreCase) ? "Count" :
                            string.IsNullOrEmpty(Name) ? string.Empty :
                                $"{Name} ({Function})";

                return Name.ToTitleCase();
            }
        }
    }
}
