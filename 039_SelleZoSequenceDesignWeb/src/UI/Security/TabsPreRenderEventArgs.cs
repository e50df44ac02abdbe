/*
 * Event data that hands four tab strip items (groups, users, group expressions and user
 * expressions) to a pre-render handler. The constructor sets each item once, and the read-only
 * properties return it unchanged, so the handler can adjust the tabs themselves but cannot swap
 * them for others.
 */
using SelleZo.Sequence.Design.Web.UI.WebControls;
using System;

namespace SelleZo.Sequence.Design.Web.UI.Security
{
	public class TabsPreRenderEventArgs : EventArgs
	{
		private TabStripItem groupsTab;
		private TabStripItem usersTab;
		private TabStripItem groupExpressionsTab;
		private TabStripItem userExpressionsTab;

		public TabsPreRenderEventArgs(TabStripItem groupsTab, TabStripItem usersTab, TabStripItem groupExpressionsTab, TabStripItem userExpressionsTab)
		{
			this.groupsTab = groupsTab;
			this.usersTab = usersTab;
			this.groupExpressionsTab = groupExpressionsTab;
			this.userExpressionsTab = userExpressionsTab;
		}

		public TabStripItem GroupsTab
		{
			get { return this.groupsTab; }
		}

		public TabStripItem UsersTab
		{
			get { return this.usersTab; }
		}

		public TabStripItem GroupExpressionsTab
		{
			get { return this.groupExpressionsTab; }
		}

		public TabStripItem UserExpressionsTab
		{
			get { return this.userExpressionsTab; }
		}
	}
}
