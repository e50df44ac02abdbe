using System;
using System.Windows.Forms;
using System.Web.UI;
using System.Web.UI.Design;
using System.ComponentModel.Design;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
	/// <summary>
	/// Base list entry in the column editor; holds edited copies of the common column settings,
	/// applied to the runtime column only by SaveColumnInfo.
	/// </summary>
	internal abstract class ColumnItem : ListViewItem
	{
		private string _footerText;
		private string _headerImageUrl;
		private string _headerText;
		private GridColumn _runtimeColumn;
		private string _sortExpression;
		private bool _visible;

		public ColumnItem(GridColumn runtimeColumn, int image) : base(string.Empty, image)
		{
			this._runtimeColumn = runtimeColumn;
			this._headerText = this.GetDefaultHeaderText();
			// Calls the virtual GetDefaultHeaderText before derived constructors run, so overrides
			// see their fields unset here; LoadColumnInfo must follow to get real values.
			this.Text = this.GetNodeText(null);
		}

		/// <summary>
		/// this method can be overriden by child classes to actually change 
		/// what the text is when no header text is present
		/// </summary>
		protected virtual string GetDefaultHeaderText()
		{
			return "RadGrid Column";
		}
		/// <summary>
		/// Default implementation returns just the header text, or a default string when 
		/// there is no header text.
		/// </summary>
        public virtual string GetNodeText(string headerText)
        {
            if (headerText != null && headerText.Length != 0)
            {
                return headerText;
            }
            else
            {
                return GetDefaultHeaderText();
            }
        }
		/// <summary>
		/// Parses template markup with the grid's designer host; any parse failure, including a
		/// grid with no Site, yields null instead of an exception.
		/// </summary>
		protected ITemplate GetTemplate(RadGrid radGrid, string templateContent)
		{
			try
			{
                return ControlParser.ParseTemplate((IDesignerHost)radGrid.Site.GetService(typeof(IDesignerHost)), templateContent, null);
			}
			catch (Exception)
			{
				return null;
			}
		}

		public virtual GridTemplateColumn GetTemplateColumn(RadGrid radGrid)
		{
			GridTemplateColumn templateColumn = new GridTemplateColumn();
			templateColumn.HeaderText = this._headerText;
			templateColumn.HeaderImageUrl = this._headerImageUrl;
			return templateColumn;
		}

		/// <summary>
		/// Indicates whether this column type can be templetized.
		/// </summary>
		public virtual bool CanBeTempletized
		{
			get
			{
				return false;
			}
		}

        /// <summary>
        /// Default implementation of loading common props and executes UpdateDisplayText for the node displayed in the grid dialog
        /// </summary>
		public virtual void LoadColumnInfo()
		{
			// Copies the common settings from the runtime column; the edited values are
			// overwritten, so unsaved changes are lost.
			this._headerText = this._runtimeColumn.HeaderText;
			this._headerImageUrl = this._runtimeColumn.HeaderImageUrl;
			this._footerText = this._runtimeColumn.FooterText;
			this._visible = this._runtimeColumn.Visible;
			this._sortExpression = this._runtimeColumn.SortExpression;
			this.UpdateDisplayText();
		}

        /// <summary>
        /// Default implementation of saving common props
        /// </summary>
		public virtual void SaveColumnInfo()
		{
			this._runtimeColumn.HeaderText = this._headerText;
			this._runtimeColumn.HeaderImageUrl = this._headerImageUrl;
			this._runtimeColumn.FooterText = this._footerText;
			this._runtimeColumn.Visible = this._visible;
			this._runtimeColumn.SortExpression = this._sortExpression;
		}

        protected void UpdateDisplayText()
        {
            // An empty header text falls back to the type's default name.
            Text = GetNodeText(_headerText);
        }
		public string FooterText
		{
			get
			{
				return this._footerText;
			}
			set
			{
				this._footerText = value;
			}
		}

		public string HeaderImageUrl
		{
			get
			{
				return this._headerImageUrl;
			}
			set
			{
				this._headerImageUrl = value;
			}
		}

		public string HeaderText
		{
			get
			{
				return this._headerText;
			}
			set
			{
				this._headerText = value;
				this.UpdateDisplayText();
			}
		}

		public GridColumn RuntimeColumn
		{
			get
			{
				return this._runtimeColumn;
			}
		}

		public string SortExpression
		{
			get
			{
				return this._sortExpression;
			}
			set
			{
				this._sortExpression = value;
			}
		}

		public bool Visible
		{
			get
			{
				return this._visible;
			}
			set
			{
				this._visible = value;
			}
		}


	}
}
