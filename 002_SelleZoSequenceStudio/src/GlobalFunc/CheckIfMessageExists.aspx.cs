namespace SelleZo.Sequence.Studio.GlobalFunc
{
	using System;
	using SelleZo.Sequence.Studio.BasePages;

	/// <summary>
	/// Placeholder page that adds nothing beyond AdministrationPage; any output comes from the
	/// markup.
	/// </summary>
	public class CheckIfMessageExists : AdministrationPage
	{
		protected void Page_Load(object sender, System.EventArgs e)
		{
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    

		}
		#endregion
	}
}
