/*
 * Tree view options; UseSafeExpressionString selects the field syntax for multiple-row forms.
 */
using System.Web.UI.WebControls;
namespace SelleZo.Sequence.Design.Expressions {

    [System.Serializable]
    public class ExpressionTreeViewSettings {
        public bool UseSafeExpressionString { get; set; }
    }
}
