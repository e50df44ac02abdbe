/*
 * Base class for solution wizard pages that reads the solution being edited from the designer host
 * and its id from the query string.
 */
using System;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Design.Web.UI.Solutions
{
    public abstract class SolutionPageBase < T > : ComponentWizard< T > where T : Solution
    {
        public const String SolutionIdKey = "solutionId";

        protected T Solution
        {
            // Throws InvalidCastException if the host's component is not a T.
            get { return ( ( T ) ( Host.Designer.Component ) ); }
        }

        protected Guid SolutionId
        {
            get
            {
                var id = Guid.Empty;

                // A missing or unparsable "solutionId" parameter gives Guid.Empty, so callers must
                // check for Empty before using the id.
                if ( !GuidUtil.TryParse( Request.QueryString[ SolutionIdKey ], out id ) )
                {
                    return ( Guid.Empty );
                }

                return ( id );
            }
        }
    }
}
