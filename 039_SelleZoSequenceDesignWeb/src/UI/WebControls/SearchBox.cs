using System;
using System.ComponentModel;
using System.Linq;
using System.Web;
using System.Web.UI.WebControls;

using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Forms.Web.UI.Controls;

namespace SelleZo.Sequence.Design.Web.UI.WebControls
{
	/// <summary>
	/// Combo box for searching whose defaults suit load on demand: Contains filtering, 10 items per
	/// request and a more-results box, with the SearchBox skin and no embedded skins.
	/// </summary>
	public class SearchBox : ComboBox
	{
		/// <summary>
		/// Gets or sets a value indicating whether [enable embedded skins].
		/// </summary>
		/// <value><c>true</c> if [enable embedded skins]; otherwise, <c>false</c>.</value>
		[DefaultValue(false)]
		public override bool EnableEmbeddedSkins
		{
			get
			{
				// Each getter in this class returns its own default while the view state key is
				// unset, and the base value once it has been set; the base class's own defaults
				// are never consulted.
				if (this.ViewState["EnableEmbeddedSkins"] == null)
				{
					// Embedded skins are off by default so the SearchBox skin is expected to come
					// from the site's own style sheets.
					return false;
				}
				return base.EnableEmbeddedSkins;
			}
			set { base.EnableEmbeddedSkins = value; }
		}

		[DefaultValue("SearchBox")]		
		public override string Skin
		{
			get
			{
				if (this.ViewState["Skin"] == null)
				{
					// The skin name only applies while no Skin has been set; setting any value,
					// even an empty one, replaces it.
					return "SearchBox";
				}
				return base.Skin;
			}
			set
			{
				base.Skin = value;
			}
		}
	

		/// <summary>
		/// Gets or sets a value indicating whether the RadComboBox will filter the displayed items based on the Text property value when EnableLoadOnDemand is set to True. For example, if the Text property is set to "Ke", the control will load only those items whose Text property begins with "Ke". To turn off filtering, set the FilterItems property  value to False.
		/// </summary>
		/// <example>
		/// The following example demonstrates how to disable Filtering in the RadComboBox control and perform filtering manually in the
		/// RadComboBox.ItemsRequested event.
		/// <code lang="C#">
		/// &lt;telerik:RadComboBox ID="RadComboBox1" runat="server" EnableLoadOnDemand="True" OnItemsRequested="RadComboBox1_OnItemsRequested" FilterItems="False"&gt;
		/// &lt;/telerik:RadComboBox&gt;
		/// &lt;asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="&lt;%$ ConnectionStrings:GridNorthwind %&gt;" SelectCommand="SELECT * FROM [Employees]"&gt;
		/// &lt;/asp:SqlDataSource&gt;
		/// </code>
		/// 
		/// Handle the ItemsRequested event as follows:
		/// 
		/// <code lang="C#">
		/// protected void RadComboBox1_OnItemsRequested(object sender, RadComboBoxItemsRequestedEventArgs e)
		/// {
		///    string filter = e.Text;
		///    SqlDataSource1.SelectCommand = @"SELECT * FROM [Employees]";
		///    if (e.Text.Length&gt;0)
		///    {
		///        SqlDataSource1.SelectCommand += " WHERE LastName LIKE @filter";
		///        SqlDataSource1.SelectParameters.Clear();
		///        SqlDataSource1.SelectParameters.Add("filter", TypeCode.String, "%"+e.Text+"%");
		///    }
		/// 
		///    RadComboBox combo = ((RadComboBox)o);
		///    DataView view = (DataView)SqlDataSource1.Select(new DataSourceSelectArguments());
		/// 
		///    combo.DataTextField = "LastName";
		///    combo.DataValueField = "EmployeeID";
		///    combo.DataSource = view;
		///    combo.DataBind();
		/// }
		/// </code>
		/// </example>
		[DefaultValue(RadComboBoxFilter.Contains)]
		public override RadComboBoxFilter Filter
		{
			get
			{
				if (this.ViewState["Filter"] == null)
				{
					// Contains lets a typed fragment match anywhere in an item's text, not only at
					// its start.
					return RadComboBoxFilter.Contains;
				}
				return base.Filter;
			}
			set
			{
				base.Filter = value;
			}
		}


		/// <summary>
		/// Gets or sets a value indicating whether child RadComboBoxItems should be highlighted when the mouse hovers over them.
		/// </summary>
		/// <value><c>true</c> if [highlight templated items]; otherwise, <c>false</c>.</value>
		/// <example>
		/// The following example demonstrates how to set the HighlightTemplatedItems property in a RadComboBox 
		/// declarative syntax.
		/// <code lang="ASPNET">&lt;telerik:RadComboBox id="RadComboBox1" runat="server" HighlightTemplatedItems="True"/&gt;</code>
		/// </example>
		[DefaultValue(true)]		
		public override bool HighlightTemplatedItems
		{
			get
			{
				if (this.ViewState["HighlightTemplatedItems"] == null)
				{
					return true;
				}
				return base.HighlightTemplatedItems;
			}
			set
			{
				base.HighlightTemplatedItems = value;
			}
		}

		/// <summary>
		/// Specifies whether the items need to be loaded on demand (through Ajax callbacks) when the
		/// control automatically accesses its data source.
		/// </summary>
		/// <value><c>true</c> if [enable automatic load on demand]; otherwise, <c>false</c>.</value>
		/// <example>
		/// The following example demonstrates how to set the EnableAutomaticLoadOnDemand property in the RadComboBox through declarative
		/// syntax and programmatically. In both cases, the RadComboBox loads items from the database automatically via ADO.NET.
		/// <code lang="ASPNET">&lt;telerik:RadComboBox EnableLoadOnDemand="True" EnableAutomaticLoadOnDemand="False" EnableTextSelection="true" 
		///              MarkFirstMatch="true" ItemsPerRequest="10" ShowMoreResultsBox="true" EnableVirtualScrolling="true" EnableItemCaching="false" ID="RadComboBox1" runat="server"&gt;
		///        &lt;ItemTemplate&gt;
		///            &lt;%# Eval("Text")%&gt;
		///        &lt;/ItemTemplate&gt;
		/// &lt;/telerik:RadComboBox&gt;</code>
		/// 
		/// <code lang="C#">protected override void OnPreRender(EventArgs e)
		/// {
		///       this.RadComboBox1.DataTextField = "EmployeeName";
		///       this.RadComboBox1.DataValueField = "EmployeeID";
		///       this.RadComboBox1.DataSourceID = "SqlDataSource1";
		///       this.RadComboBox1.DataBind();
		/// }</code>
		/// </example>
		[DefaultValue(true)]
		public override bool EnableAutomaticLoadOnDemand
		{
			get
			{
				if (this.ViewState["EnableAutomaticLoadOnDemand"] == null)
				{
					// Automatic load on demand is on by default, so items come from the data
					// source through callbacks without an ItemsRequested handler.
					return true;
				}
				return base.EnableAutomaticLoadOnDemand;
			}
			set
			{
				base.EnableAutomaticLoadOnDemand = value;
			}
		}


		/// <summary>
		/// Gets a value indicating whether the RadComboBox will show items on demand
		/// through Ajax callbacks. By default EnableLoadOnDemand is set to True
		/// and the control polls the server for matching items when the input field is changed.
		/// </summary>
		/// <value><c>true</c> if [enable load on demand]; otherwise, <c>false</c>.</value>
		/// <example>
		/// The following example demonstrates how to set the EnableLoadOnDemand property in the RadComboBox 
		/// declarative syntax.
		/// <code lang="ASPNET">&lt;telerik:RadComboBox EnableLoadOnDemand="true" EnableAutomaticLoadOnDemand="False" Filter="Contains" EnableTextSelection="true" 
		///              MarkFirstMatch="true" OnItemsRequested="_OnItemsRequested" ItemsPerRequest="10" ShowMoreResultsBox="true" EnableVirtualScrolling="true" EnableItemCaching="false" ID="RadComboBox1" runat="server"&gt;
		///        &lt;ItemTemplate&gt;
		///            &lt;%# Eval("Text")%&gt;
		///        &lt;/ItemTemplate&gt;
		/// &lt;/telerik:RadComboBox&gt;</code>
		/// </example>
		[DefaultValue(true)]
		public override bool EnableLoadOnDemand
		{
			get
			{
				if (this.ViewState["EnableLoadOnDemand"] == null)
				{
					// Load on demand defaults to on, so the list is filled through callbacks as
					// the user types rather than rendered up front.
					return true;
				}
				return base.EnableLoadOnDemand;
			}
			set
			{
				base.EnableLoadOnDemand = value;
			}
		}

		
		/// <summary>
		/// Gets or sets the items per request.
		/// </summary>
		/// <example>
		/// The following example demonstrates how to set the ItemsPerRequest property in the RadComboBox 
		/// declaratative syntax.
		/// <code lang="ASPNET">&lt;telerik:RadComboBox EnableLoadOnDemand="true" EnableAutomaticLoadOnDemand="False" Filter="Contains" EnableTextSelection="true" 
		///              MarkFirstMatch="true" OnItemsRequested="_OnItemsRequested" ItemsPerRequest="10" ShowMoreResultsBox="true" EnableVirtualScrolling="true" EnableItemCaching="false" ID="RadComboBox1" runat="server"&gt;
		///        &lt;ItemTemplate&gt;
		///            &lt;%# Eval("Text")%&gt;
		///        &lt;/ItemTemplate&gt;
		/// &lt;/telerik:RadComboBox&gt;</code>
		/// </example>
		[DefaultValue(10)]
		public override int ItemsPerRequest
		{
			get
			{
				if (this.ViewState["ItemsPerRequest"] == null)
				{
					// Each callback brings at most 10 items; for example 25 matches arrive as 10,
					// 10 and 5.
					return 10;
				}
				return base.ItemsPerRequest;
			}
			set
			{
				base.ItemsPerRequest = value;
			}
		}


		/// <summary>
		/// Gets or sets a value indicating whether the message box, which appears when there are more items in the collection, is shown.
		/// </summary>
		/// <example>
		/// The following example demonstrates how to set the ShowMoreResultsBox property in the RadComboBox 
		/// declarative syntax.
		/// <code lang="ASPNET">&lt;telerik:RadComboBox RunningMode="Web"  EnableLoadOnDemand="true" EnableAutomaticLoadOnDemand="False" Filter="Contains" EnableTextSelection="true" 
		///              MarkFirstMatch="true" OnItemsRequested="_OnItemsRequested" ItemsPerRequest="10" ShowMoreResultsBox="true" 
		///              MoreResultsBoxMessage="Please, continue typing to narrow the results" MoreResultsBoxMessageText="Only 10 or 1000 items shown" 
		///              EnableVirtualScrolling="true" EnableItemCaching="false" ID="RadComboBox1" runat="server"&gt;
		///        &lt;ItemTemplate&gt;
		///            &lt;%# Eval("Text")%&gt;
		///        &lt;/ItemTemplate&gt;
		/// &lt;/telerik:RadComboBox&gt;</code>
		/// </example>
		[DefaultValue(true)]
		public override bool ShowMoreResultsBox
		{
			get
			{
				if (this.ViewState["ShowMoreResultsBox"] == null)
				{
					// The more-results box is shown by default so the user can fetch the next
					// batch of items.
					return true;
				}
				return base.ShowMoreResultsBox;
			}
			set
			{
				base.ShowMoreResultsBox = value;
			}
		}
	}
}
