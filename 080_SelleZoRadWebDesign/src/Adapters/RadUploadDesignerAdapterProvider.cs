  using System.Diagnostics.CodeAnalysis;
  using SelleZo.Sequence.Forms.Design;
  using SelleZo.Sequence.Forms.Design.Adapters;
  using WebControl = global::System.Web.UI.Control;
  
  namespace SelleZo.Rad.Web.Design.Adapters
  {
      /// <summary>
      /// Provides a stateless factory for <see cref="RadUploadDesignerAdapter" /> instances.
      /// </summary>
      public class RadUploadDesignerAdapterProvider : FormElementDesignerProvider
      {
          /// <summary>
          /// Creates a new instance of <see cref="RadUploadDesignerAdapter" />.
          /// </summary>
          /// <param name="designerHost"></param>
          /// <param name="control"></param>
          /// <param name="element"></param>
          /// <param name="parentRegionAdapter"></param>
          /// <returns></returns>
          /// <inheritdoc />
          [SuppressMessage( "Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "3", Justification = "Event source does not accept null for element." )]
          public override FormElementDesigner CreateFormElementDesigner(System.ComponentModel.Design.IDesignerHost designerHost, WebControl control, IFormElement element, DesignerRegionAdapter parentRegionAdapter)
          {
              // The provider keeps no state, so every call returns a new adapter. The arguments go
              // on in the order the adapter constructor takes them: control, element, then the
              // parent region adapter.
              return new RadUploadDesignerAdapter( control, element, parentRegionAdapter );
          }
      }
  }
