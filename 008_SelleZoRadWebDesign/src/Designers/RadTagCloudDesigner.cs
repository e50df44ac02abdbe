using System.ComponentModel;
using System.ComponentModel.Design;
using System.Web.UI.Design;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>Designer of the tag cloud: its words are edited in a collection editor, as one designer transaction.</summary>
    public class RadTagCloudDesigner : ControlDesigner
    {
        /// <summary>Edits the tag cloud's words; false when the cloud is not on a design surface or the edit was refused.</summary>
        internal static bool InvokeTargetCollectionEditor(RadTagCloud tagCloud)
        {
            ISite site = tagCloud.Site;
            if (site == null)
            {
                return false;
            }
            IDesignerHost host = (IDesignerHost)site.GetService(typeof(IDesignerHost));
            TypeDescriptorContext context = new TypeDescriptorContext(tagCloud);
            using (DesignerTransaction transaction = host != null ? host.CreateTransaction("Edit RadTagCloud items") : null)
            {
                if (!context.OnComponentChanging())
                {
                    return false;
                }
                TelerikCollectionEditor editor = new TelerikCollectionEditor(typeof(RadTagCloudItemCollection), tagCloud, "RadTagCloud");
                editor.EditValue(context, context, tagCloud.Items);
                context.OnComponentChanged();
                if (transaction != null)
                {
                    transaction.Commit();
                }
            }
            return true;
        }
    }
}
