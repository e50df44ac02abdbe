  /*
   * Supplies the form designer with a RadWindow-specific adapter. RadWindowDesignerAdapterProvider
   * creates a new RadWindowDesignerAdapter on each CreateFormElementDesigner call. That adapter
   * changes its base, RadWebControlDesignerAdapter, only by overriding FilterBasicProperties. The
   * override first lets the base class filter the property dictionary, then calls
   * MarkAsBasicUIProperty for 23 window properties covering state, position, size, title and
   * status bars, and loading behavior. The provider holds no fields, so one instance can create
   * any number of adapters.
   */
  using SelleZo.Sequence.Forms.Design;
  using SelleZo.Sequence.Forms.Design.Adapters;
  using System;
  using System.Collections;
  using System.Diagnostics.CodeAnalysis;
  using SelleZo.Rad.Web.UI;
  using WebControl = global::System.Web.UI.Control;
  
  namespace SelleZo.Rad.Web.Design.Adapters
  {
      /// <summary>
      /// Provides a stateless factory for <see cref="RadWindowDesignerAdapter" /> instances.
      /// </summary>
      public class RadWindowDesignerAdapterProvider : FormElementDesignerProvider
      {
          /// <summary>
          /// Creates a new instance of <see cref="RadWindowDesignerAdapter" />.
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
              // The designer host argument is not used. The other three arguments are passed
              // through unchanged, in the order the constructor expects. A new adapter is built on
              // every call, so no adapter is shared between form elements.
              return new RadWindowDesignerAdapter( control, element, parentRegionAdapter );
          }
      }
  
      /// <summary>
      /// Provides an <see cref="WebControlDesignerAdapter" /> implementation for <see cref="RadWindow" /> instances.
      /// </summary>
      public class RadWindowDesignerAdapter : RadWebControlDesignerAdapter
      {
          /// <summary>
          /// Creates a new instance of this class.
          /// </summary>
          /// <param name="control">The control associated with the designer.</param>
          /// <param name="regionAdapter">The parent region adapter.</param>
          /// <param name="element">The form element.</param>
          public RadWindowDesignerAdapter(WebControl control, IFormElement element, DesignerRegionAdapter regionAdapter): base( control, element, regionAdapter )
          {}
  
          /// <summary>
          /// Filters the properties.
          /// </summary>
          /// <param name="properties">The properties.</param>
          /// <inheritdoc />
          protected override void FilterBasicProperties(IDictionary properties)
          {
              // Runs the inherited filtering first, so the marks below are applied after whatever
              // the base class does to the same dictionary.
              base.FilterBasicProperties( properties );
              // The two-argument overload passes only the property name. The three-argument
              // overload also passes a label that spells the camel-case name as separate words, as
              // in TabIndex and "Tab Index".
              MarkAsBasicUIProperty( "Enabled", properties );
              MarkAsBasicUIProperty( "TabIndex", "Tab Index", properties );
              MarkAsBasicUIProperty( "ToolTip", properties );
              MarkAsBasicUIProperty( "Visible", properties );
              // NavigateUrl is the one entry in this list that the RadWindowManager adapter does
              // not mark.
              MarkAsBasicUIProperty( "NavigateUrl", "Navigate Url", properties );
              MarkAsBasicUIProperty( "InitialBehavior", "Initial Behavior", properties );
              MarkAsBasicUIProperty( "Height", properties );
              MarkAsBasicUIProperty( "IconUrl", "Icon Url", properties );
              MarkAsBasicUIProperty( "KeepInScreenBounds", "Keep In Screen Bounds", properties );
              MarkAsBasicUIProperty( "Left", properties );
              MarkAsBasicUIProperty( "Top", properties );
              MarkAsBasicUIProperty( "AutoSize", "Auto Size", properties );
              MarkAsBasicUIProperty( "EnableShadow", "Enable Shadow", properties );
              // Modal, Opacity and Overlay are single-word names, so they use the overload without
              // a separate label.
              MarkAsBasicUIProperty( "Modal", properties );
              MarkAsBasicUIProperty( "Opacity", properties );
              MarkAsBasicUIProperty( "Overlay", properties );
              MarkAsBasicUIProperty( "ShowOnTopWhenMaximized", "Show On Top When Maximized", properties );
              MarkAsBasicUIProperty( "ReloadOnShow", "Reload On Show", properties );
              MarkAsBasicUIProperty( "Title", properties );
              MarkAsBasicUIProperty( "VisibleOnPageLoad", "Visible On Page Load", properties );
              MarkAsBasicUIProperty( "VisibleStatusbar", "Visible Statusbar", properties );
              MarkAsBasicUIProperty( "VisibleTitlebar", "Visible Titlebar", properties );
              MarkAsBasicUIProperty( "Width", properties );
          }
      }
  }
