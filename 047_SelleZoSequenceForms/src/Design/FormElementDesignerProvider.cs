using System.ComponentModel.Design;
using System.Web.UI;

namespace SelleZo.Sequence.Forms.Design
{
    /// <summary>
    /// Provides a base class for all <see cref="FormElementDesigner"/> providers.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This class is abstract. It is suposed to be used only with other derived classes.
    /// All methods and properties that represent the designers services are used when the 
    /// corresponding control is on design surface in order to provide a design-time 
    /// environment that closely matches the run-time environment or to provide a advanced 
    /// interactivity at design-time.
    /// </para>
    /// <para>
    /// Although this class is public it's not supposed to be used directly, is only intended
    /// as an extension point for third parties.
    /// </para>
    /// </remarks>
    public abstract class FormElementDesignerProvider
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FormElementDesignerProvider"/> class.
        /// </summary>
        protected FormElementDesignerProvider()
        {
            // no code needed
        }

        /// <summary>
        /// Creates a <see cref="FormElementDesigner"/> instance used for design-time representation of the form element.
        /// </summary>
        /// <param name="designerHost">An <see cref="IDesignerHost"/> implementation.</param>
        /// <param name="control">The runtime <see cref="Control"/> associated to this designer.</param>
        /// <param name="element">The <see cref="IFormElement"/> associated with the designer.</param>
        /// <param name="parentRegionAdapter"> The parent <see cref="DesignerRegionAdapter"/> or null if no parent is assigned to this designer. </param>
        /// <returns>A <see cref="FormElementDesigner"/> instance.</returns>
        public abstract FormElementDesigner CreateFormElementDesigner(IDesignerHost designerHost, Control control, IFormElement element, DesignerRegionAdapter parentRegionAdapter);
    }
}
