using System;
using SelleZo.Sequence.Processes;
using SelleZo.Sequence.ComponentModel;

namespace SelleZo.Sequence.Forms
{
    [Serializable]
    [DeploymentActions(CanBeSelectedForImport = false)]
    public class FormStyle : WorkflowElement
    {
        /// <summary>
        /// Gets or sets the color of the background.
        /// </summary>
        /// <value>The color of the background.</value>
        public string BackgroundColor
        { 
            get { return Get<string>("BackgroundColor"); } 
            set { Set<string>("BackgroundColor", value); }
        }

        /// <summary>
        /// Gets or sets the background image.
        /// </summary>
        /// <value>The background image.</value>
        public string BackgroundImage { get { return Get<string>("BackgroundImage"); } set { Set<string>("BackgroundImage", value); } }
        
        /// <summary>
        /// Gets or sets the XSLT.
        /// </summary>
        /// <value>The XSLT.</value>
        public string Xslt { get {return Get<string>("Xslt");} set {Set<string>("Xslt", value);} }
    }
}
