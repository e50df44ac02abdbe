/*
 * Makes sure a page has a DataManagerControl. If GetCurrent finds none, it adds a new one as its
 * own child while initializing. Its DataManagerControl property returns whichever instance the
 * page has registered, whether it was created here or declared elsewhere. In design mode nothing
 * is created.
 */
using System.ComponentModel;
using System.Web.UI;

namespace SelleZo.Sequence.Web.UI
{

    [ParseChildren( 
        true )]
    [PersistChildren( 
        false )]
    [NonVisualControl]
    public sealed class DataManagerControlProxy : Control
    {

        public DataManagerControlProxy()
        {
        }

        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        [Browsable( false )]
        [EditorBrowsable( EditorBrowsableState.Never )]
        public DataManagerControl DataManagerControl
        {
            get
            {
                EnsureChildControls();
                return DataManagerControl.GetCurrent( this );
            }
        }

        protected override void OnInit( System.EventArgs e )
        {
            EnsureChildControls();
            base.OnInit( e );
        }

        protected override void CreateChildControls()
        {
            if( DesignMode == false )
            {
                DataManagerControl dataManagerControl = DataManagerControl.GetCurrent( this );
                if( dataManagerControl == null )
                {
                    dataManagerControl = new DataManagerControl();
                    Controls.Add( dataManagerControl );
                }
            }
        }
    }
}
