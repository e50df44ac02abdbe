using System.Web.UI;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;

namespace SelleZo.Sequence.Forms.Design.UIGeneration
{
	/// <summary>
	/// Base for layout templates; Mode decides which per-type control map the provider falls back
	/// to when the template names no default control.
	/// </summary>
	public abstract class TemplateUIGeneratorInfo<T> : UIGeneratorInfo<T>,
			ITemplateUIGeneratorInfo where T : IUIGenerator, new()
	{
		private string templateName;
		private UIGenerationMode mode;
		private bool isHidden;
		/// <summary>
		/// Each concrete template must decide which queries it can lay out; there is no permissive
		/// default here.
		/// </summary>
		public abstract bool IsApplicable(EntityQuery entityQuery);
	   
		/// <summary>
		/// Constructor
		/// </summary>
		protected TemplateUIGeneratorInfo(string templateName, UIGenerationMode mode) 
            : this (templateName, mode, false) 
            {
		    
            }

        /// <summary>
        /// isHidden only affects listing templates for selection; a hidden template can still be
        /// looked up and used.
        /// </summary>
        protected TemplateUIGeneratorInfo(string templateName, UIGenerationMode mode, bool isHidden)
        {
            this.templateName = templateName;
            this.mode = mode;
            this.isHidden = isHidden;
		}
	   
		/// <summary>
		/// Name of the Automatic Layer template to generate.
		/// </summary>
		public string TemplateName
		{
			get { return this.templateName; }
		}

		/// <summary>
		/// The mode in which this user interface should be generated.
		/// </summary>
        public UIGenerationMode Mode
		{
			get { return this.mode; }
		}

		/// <summary>
		/// Indicates whether or not this template should be hidden when displaying
		/// templates for selection in the UI.
		/// </summary>
		public bool IsHidden
		{
			get { return this.isHidden; }
		}

		/// <summary>
		/// The template name doubles as the display name, so renaming a template changes what users
		/// see.
		/// </summary>
		public override string DisplayName
		{
			get
			{
				return this.TemplateName;
			}
		}

        /// <summary>
        /// Returning false makes the provider fall back to the mode-based type map; a template that
        /// returns true takes precedence over it, even when the out value is null.
        /// </summary>
        public virtual bool TryGetDefaultPropertyGenerator(EntityProperty entityProperty, out IPropertyUIGeneratorInfo gi)
        {
            gi = null;
            return false;
        }
	}
}
