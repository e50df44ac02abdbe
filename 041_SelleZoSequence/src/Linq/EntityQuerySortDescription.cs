/*
 * Holds one parsed sort term, a property identifier and its direction, as produced by
 * EntityQueryOrderByExpressionParser.ParseSort. EntityQueryView resolves each identifier to an
 * item property and turns the pair into a ListSortDescription.
 */
namespace SelleZo.Sequence.Linq
{
    internal sealed class EntityQuerySortDescription
    {
        private string identifier;
        private EntityQuerySortDirection sortDirection;

        internal EntityQuerySortDescription(string identifier, EntityQuerySortDirection direction)
        {
            this.identifier = identifier;
            this.sortDirection = direction;
        }

        /// <summary>
        /// EntityQueryView matches this against item property names without regard to case.
        /// </summary>
        internal string Identifier
        {
            get
            {
                return identifier;
            }
            set
            {
                identifier = value;
            }
        }

        internal EntityQuerySortDirection SortDirection
        {
            get
            {
                return sortDirection;
            }
            set
            {
                sortDirection = value;
            }
        }
    }

}
