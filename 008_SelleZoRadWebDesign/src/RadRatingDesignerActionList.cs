/*
 * Action list for the rating control's designer. It passes the designer and component to its base,
 * keeps the designer, and reports the product name "Rating".
 */
using System.ComponentModel;
using System.ComponentModel.Design;

namespace SelleZo.Rad.Web.Design
{
    internal class RadRatingDesignerActionList : RadWebControlDesignerActionList
    {
        #region Fields

        RadRatingDesigner _designer;

        #endregion

        #region Constructors

        public RadRatingDesignerActionList(RadRatingDesigner designer, IComponent component) : base(designer, component)
        {
            _designer = designer;
        }

        #endregion

        #region Properties

        protected override string ProductName
        {
            get { return "Rating"; }
        }

        #endregion
    }
}
