using System;

namespace SelleZo.Sequence.DataStreams
{
    ///<summary>An exception that is thrown when trying to add duplicate NamedValues to the Filter</summary>
    ///<seeAlso cref="DashboardFilterNamedValue"/>
    ///<seeAlso cref="FilterNamedValueCollection"/>
    ///<seeAlso cref="DashboardFilter"/>
    public class DuplicateFilterNamedValueException : ApplicationException
    {
        private FilterNamedValueCollection collection;
        private DashboardFilterNamedValue namedValue;

        ///<summary>Creates and initializes a new instance of the DuplicateFilterNamedValueException class</summary>
        ///<param name="collection">The collection of Named values for the affected filter</param>
        ///<param name="namedValue">The new <see cref="DashboardFilterNamedValue"/>the user is attempting to add to the collection</param>
        internal DuplicateFilterNamedValueException(FilterNamedValueCollection collection, DashboardFilterNamedValue namedValue)
        {
            // References are kept, not copies, for Message to read later.
            this.collection = collection;
            this.namedValue = namedValue;
        }

        ///<summary>Returns a message specifying the error.</summary>
        ///<returns>The message for the exception</returns>
        public override string Message
        {
            get
            {
                // Built on each read from the stored references, so it shows the filter's current
                // name rather than its name when thrown. Both collection and its Filter must be
                // non-null when read.
                return "The Filter " + collection.Filter.Name + " already contains a named valued with the name " + namedValue.Name + ". NamedValues are not case sensitive.";
            }
        }
    }
}
