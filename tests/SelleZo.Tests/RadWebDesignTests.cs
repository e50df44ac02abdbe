extern alias RadWebDesign008;

using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.IO;
using System.Linq;
using System.Web.UI.Design;
using System.Xml;
using SelleZo.Rad.Web.Design;
using SelleZo.Rad.Web.Design.Adapters;
using SelleZo.Rad.Web.UI;
using Xunit;
using Design008 = RadWebDesign008::SelleZo.Rad.Web.Design;

namespace SelleZo.Tests
{
    /// <summary>
    /// The design-time support of the Rad web controls (080, SelleZo.Rad.Web.Design.v8). Mono's
    /// ControlDesigner (its constructor and Initialize) and Control's IControlDesignerAccessor.UserData throw
    /// NotImplementedException, so neither a control designer nor a form designer adapter can be
    /// set up here; the smart tag and the adapters' property filter are tried on their own. 008
    /// (SelleZo.Rad.Web.Design, the fuller build of the same namespace, referenced under an alias)
    /// registers the controls' handlers and modules in the application's web.config.
    /// </summary>
    public class RadWebDesignTests
    {
        /// <summary>
        /// The list box's smart tag: "Edit Items", the related list box, the flags, then the data
        /// key and sort fields before the text and value fields; "Add RadListBox" only while no
        /// related list box is named; a flag set on the tag reaches the list box.
        /// </summary>
        [Fact]
        public void ListBoxSmartTagOffersItsActionsAndSetsTheListBox()
        {
            RadListBox listBox = new RadListBox { ID = "Left", TransferToID = "Right" };
            // No designer: Mono's ControlDesigner can't be constructed; the tag's items and flags
            // read and write the list box itself.
            RadListBoxActionList actionList = new RadListBoxActionList(null, listBox);

            string[] members = actionList.GetSortedActionItems().Cast<DesignerActionItem>()
                .Select(i => i is DesignerActionMethodItem ? ((DesignerActionMethodItem)i).MemberName : ((DesignerActionPropertyItem)i).MemberName).ToArray();
            Assert.Equal(new[] { "EditItems", "TransferToID", "AllowDelete", "AllowReorder", "AllowTransfer", "AllowTransferDuplicates",
                "DataKeyField", "DataSortField", "DataTextField", "DataValueField" }, members);

            listBox.TransferToID = null;
            Assert.Contains(actionList.GetSortedActionItems().OfType<DesignerActionMethodItem>(), i => i.MemberName == "AddListBox");

            actionList.AllowReorder = true;
            actionList.DataTextField = "Name";
            Assert.True(listBox.AllowReorder);
            Assert.Equal("Name", listBox.DataTextField);
        }

        /// <summary>
        /// The grid's smart tag offers the command item display and the edit mode from the lists of
        /// their values: neither has an editor of its own.
        /// </summary>
        [Fact]
        public void GridSmartTagOffersCommandItemDisplayAndEditModeFromTheirValues()
        {
            // UITypeEditor, which the smart tag asks each property for.
            Type editorBase = typeof(System.ComponentModel.Design.CollectionEditor).BaseType;
            foreach (string name in new[] { "CommandItemDisplay", "EditMode" })
            {
                PropertyDescriptor property = TypeDescriptor.GetProperties(typeof(RadGridActionList))[name];
                Assert.Null(property.GetEditor(editorBase));
                Assert.True(property.Converter.GetStandardValuesSupported());
            }
        }

        /// <summary>
        /// In the form designer the adapters of the Rad controls hide the embedded skin, script and
        /// theming switches and leave the other properties as they are.
        /// </summary>
        [Fact]
        public void AdaptersHideTheSkinSwitches()
        {
            RadButton button = new RadButton { ID = "Save", Text = "Save" };
            IDictionary properties = new Hashtable();
            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(button))
                properties[property.Name] = property;

            RadControlDesignerAdapterHelper.FilterProperties(properties);

            Assert.False(((PropertyDescriptor)properties["Skin"]).IsBrowsable);
            Assert.False(((PropertyDescriptor)properties["EnableEmbeddedSkins"]).IsBrowsable);
            Assert.False(((PropertyDescriptor)properties["EnableTheming"]).IsBrowsable);
            Assert.True(((PropertyDescriptor)properties["Text"]).IsBrowsable);
        }

        /// <summary>
        /// The smart tags of the editor, upload and script manager register their HTTP handler and
        /// module in the web.config of the application the control is on (008's handler and module
        /// actions): both the classic (system.web) and the integrated (system.webServer) sections
        /// get the entry, with integrated-mode validation turned off, and doing it again changes
        /// nothing.
        /// </summary>
        [Fact]
        public void HandlerAndModuleActionsRegisterThemInTheApplicationsWebConfig()
        {
            string root = Path.Combine(Path.GetTempPath(), "radweb-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            try
            {
                RadEditor editor = new RadEditor { ID = "Editor1", Site = new WebApplicationSite(root) };
                var handler = new Design008.AddHttpHandlerAction(editor, "SelleZo.Rad.Web.UI.DialogHandler.v8.aspx", typeof(System.Web.DefaultHttpHandler));
                var module = new Design008.AddHttpModuleAction(editor, "RadUploadModule", typeof(System.Web.SessionState.SessionStateModule));
                Assert.False(handler.HandlerExists);
                Assert.False(module.ModuleExists);

                handler.AddHttpHandler();
                handler.AddHttpHandler();
                module.AddModule();

                Assert.True(handler.HandlerExists);
                Assert.True(module.ModuleExists);
                XmlDocument config = new XmlDocument();
                config.Load(Path.Combine(root, "web.config"));
                XmlNodeList classic = config.SelectNodes("/configuration/system.web/httpHandlers/add[@path='SelleZo.Rad.Web.UI.DialogHandler.v8.aspx']");
                Assert.Equal(1, classic.Count);
                Assert.Equal("System.Web.DefaultHttpHandler", classic[0].Attributes["type"].Value);
                Assert.Equal("*", classic[0].Attributes["verb"].Value);
                XmlNodeList integrated = config.SelectNodes("/configuration/system.webServer/handlers/add[@name='SelleZo_Rad_Web_UI_DialogHandler_v8_aspx']");
                Assert.Equal(1, integrated.Count);
                Assert.Equal("integratedMode", integrated[0].Attributes["preCondition"].Value);
                Assert.NotNull(config.SelectSingleNode("/configuration/system.web/httpModules/add[@name='RadUploadModule']"));
                Assert.NotNull(config.SelectSingleNode("/configuration/system.webServer/modules/add[@name='RadUploadModule'][@preCondition='integratedMode']"));
                Assert.Equal("false", config.SelectSingleNode("/configuration/system.webServer/validation/@validateIntegratedModeConfiguration").Value);
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }

        /// <summary>The site of a control on a page of a web application whose folder is the given one.</summary>
        private sealed class WebApplicationSite : ISite, IWebApplication, IProjectItem
        {
            private readonly string root;
            private readonly IContainer container = new System.ComponentModel.Container();

            public WebApplicationSite(string root)
            {
                this.root = root;
            }

            public IComponent Component { get { return null; } }
            public IContainer Container { get { return container; } }
            public bool DesignMode { get { return true; } }
            public string Name { get; set; }

            public object GetService(Type serviceType)
            {
                return serviceType == typeof(IWebApplication) ? this : null;
            }

            public IProjectItem RootProjectItem { get { return this; } }

            public IProjectItem GetProjectItemFromUrl(string appRelativeUrl)
            {
                return null;
            }

            public System.Configuration.Configuration OpenWebConfiguration(bool isReadOnly)
            {
                return null;
            }

            public string AppRelativeUrl { get { return "~/"; } }
            public IProjectItem Parent { get { return null; } }
            public string PhysicalPath { get { return root; } }
        }
    
		/// <summary>
		/// 051's column converter, as the forms grid's column editor turns a bound column into a template
		/// column: the column's field, header, format and aggregate settings go with it. (Its templates
		/// are parsed through the design host's ControlParser, which Mono's System.Design doesn't give.)
		/// </summary>
		[Fact]
		public void BoundColumnOfTheFormsGridConvertsToATemplateColumnOnTheSameField()
		{
			var grid = new SelleZo.Sequence.Forms.Web.UI.Controls.Grid();
			var column = new SelleZo.Sequence.Forms.Web.UI.Controls.GridBoundColumn { UniqueName = "PriceColumn", HeaderText = "Price", DataField = "Price", FooterAggregateFormatString = "{0:C}", Aggregate = GridAggregateFunction.Sum };
			grid.MasterTableView.Columns.Add(column);

			var converted = new SelleZo.Sequence.Forms.Web.UI.Design.Controls.BoundColumnConverter(column, null).GetTemplateColumn();

			Assert.Equal(new object[] { "PriceColumn", "Price", "Price", "{0:C}", GridAggregateFunction.Sum },
				new object[] { converted.UniqueName, converted.HeaderText, converted.DataField, converted.FooterAggregateFormatString, converted.Aggregate });
		}
	}
}
