using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Web;
using System.Windows.Forms;
using SelleZo.Rad.Web.Design.ODataDataSource.WizardForm;
using SelleZo.Rad.Web.UI;
using SelleZo.Rad.Web.UI.ODataSource;
using SelleZo.Rad.Web.UI.ODataSource.Filters;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// Define odata models, change service url, select fields, etc...
    /// </summary>
    public class DefineModel : WizardStep, IWizardPage
    {
        /// <summary>
        /// Null unless this step is hosted in an ODataSourceWizardForm; DataSource and the handlers
        /// below dereference it without a check.
        /// </summary>
        private ODataSourceWizardForm WizardForm { get { return Form as ODataSourceWizardForm; } }        
        private ODataDataSource.MetadataLoader _loader;
        private ODataDataSource.MetadataWrapper _wrapper;        
        private bool _parseFailed;
        private TreeViewControl _selectedFieldsList;

        const string Label_Status_Requesting = "Requesting...";
        const string Label_Status_Completed = "Completed";
        const string Label_Status_Error = "Error";

        private TreeViewControl Models { get { return _models; } }
        private Dictionary<string, TreeViewControl> Fields { get { return _fieldsMap; } }
        private RadODataDataSource DataSource { get { return WizardForm.DataSourceComponent; } }
        private Dictionary<string, TreeViewControl> _fieldsMap;
        private Panel _fieldsContainer;

        /// <summary>
        /// Toggles so that a click and the check it triggers do not flip the same field node twice.
        /// </summary>
        private bool shouldCheckNodeOnSelect = true;

        private IContainer components;
        private TextBox txtServiceUrl;
        private Label lblServiceUrl;
        private Label lblStatus;
        private TreeViewControl _models;
        private CheckBox chkJSONP;

        /// <summary>
        /// View First Setp UI Initialization
        /// </summary>
        public DefineModel()
        {
            InitializeComponent();
        }

        #region -- IWizardPage implementation -- 
        /// <summary>
        /// Final Step functions
        /// </summary>
        public new bool FinishEnabled { get; set; }

        /// <summary>
        ///  Check if any previous step available, default as false
        /// </summary>
        public new bool BackwardsEnabled { get; set; }

        /// <summary>
        /// Check if any next steps avaible. default as false
        /// </summary>
        public new bool ForwardsEnabled { get; set; }

        /// <summary>
        /// Save serivce url and selected fields into data model
        /// </summary>
        public void Save()
        {
            // A relative or malformed address is reported, and the step's settings are not saved.
            Uri url;
            if (!Uri.TryCreate(this.txtServiceUrl.Text, UriKind.Absolute, out url))
            {
                MessageBox.Show(string.Format("\"{0}\" is not an absolute service url; the models and the service url were not saved.", this.txtServiceUrl.Text), "RadODataDataSource", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Rebuilds the schema from scratch once the service's models have been read, so a model
            // unchecked in the tree is dropped from the markup; until then the stored schema stays.
            if (WizardForm.Wrapper != null) DataSource.Schema.Clear(); // clear old schema

            foreach (var model in Models.CheckedNodes)
            {
                // Needs both a parsed wrapper and a fields list for every checked model; Fields
                // throws KeyNotFoundException for a model name it lacks.
                MarkUpMapper.MapModels(DataSource, 
									   model, 
									   _wrapper.GetSetByModel(model), 
									   Fields[model].CheckedNodes.ToArray());
            }

			var transport = DataSource.Transport.Read;
			transport.Url = url;
			// The checkbox starts checked, so JSONP is the default response type.
			transport.DataType = chkJSONP.Checked ? ODataSourceResponseType.JSONP : ODataSourceResponseType.JSON;
        }

        /// <summary>
        /// Init fields before view populated
        /// </summary>
        public void Initialize()
        {
            FinishEnabled = false;
            BackwardsEnabled = false;
            ForwardsEnabled = false;

            // Created here rather than in the constructor; the fields map and container exist only
            // after Initialize runs.
            _fieldsMap = new Dictionary<string, TreeViewControl>();

            _fieldsContainer = new Panel();
            _fieldsContainer.Location = new Point(264, 61);
            _fieldsContainer.Size = new Size(195, 255);
            Controls.Add(_fieldsContainer);
                        
            Models.Initialize();
            InitializeEvents();
            // Setting the text raises TextChanged, registered just above, so a stored URL starts a
            // metadata request right away; an empty stored URL still sends a request with an empty
            // address.
            InitializeServiceUrl();
            UpdateSelectedCollections();
        }

        internal void UpdateSelectedCollections()
        {
            // Published to the form so the next step can read which collections are checked.
            WizardForm.SelectedCollections = Models.CheckedNodes.ToArray();
        }

        internal override void SaveTemporaryState()
        {
            base.SaveTemporaryState();

            UpdateSelectedCollections();
        }

        #endregion -- IWizardPage implementation -- 

        #region -- Private helper methods -- 

        /// <summary>
        /// Register events for controls
        /// </summary>
        void InitializeEvents()
        {
            txtServiceUrl.TextChanged += txtServiceUrl_TextChanged;
            Models.Check += Models_Check;    
            Models.Click += Models_Click;
        }

        void InitializeServiceUrl()
        {
            var url = WizardForm.DataSourceComponent.Transport.Read.Url;
            // OriginalString keeps the address exactly as the user typed it.
            txtServiceUrl.Text = url != null ? url.OriginalString : "";
        }

        /// <summary>
        /// Populate works only if models available.
        /// Pre select models into RadTreeview after loaded
        /// </summary>
        void PreSelectModels()
        {
            if (DataSource.Schema.HasModels())
            {
                // Checks nodes whose model IDs were stored in the existing schema; this restores a
                // saved configuration.
                Models.Select(DataSource.Schema.Select(p => p.ModelID).ToArray());
            }
        }

        /// <summary>
        /// Populate works only if models available.
        /// Pre select fields into each RadTreeview after relevant model checked
        /// </summary>
        /// <returns>Indicating has models available</returns>
        bool PreSelectFields()
        {
            if (DataSource.Schema.HasModels())
            {
                foreach (var fieldsPair in Fields)
                {
                    //Get fields from data source schema
                    var attachedModel = WizardForm.DataSourceComponent.Schema
                                        .Where(p => p.ModelID == fieldsPair.Key)
                                        .FirstOrDefault();

                    // A stored model missing from the newly loaded metadata is skipped.
                    if (attachedModel != null)
                    {
                        fieldsPair.Value.Select(attachedModel.Fields.Select(p => p.FieldName).ToArray());
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Init a visible first fields tab as defult
        /// </summary>
        void SelectFirstField(string modelName)
        {
            // Null or empty when no model is checked; only known model names reveal a list.
            if (string.IsNullOrEmpty(modelName)) return;

            if (Fields.ContainsKey(modelName))
            {
                var fields = Fields[modelName];
                fields.Visible = true;

                _selectedFieldsList = fields;
            }
        }

        /// <summary>
        /// Update Status Label with label text
        /// </summary>
        /// <param name="label"></param>
        void UpdateStatusLabel(string label)
        {
            lblStatus.Text = label;
        }

        /// <summary>
        /// Query Web Service
        /// </summary>
        /// <param name="uri">OData Service Metadata Uri</param>
        void QueryWebService(string uri)
        {
            UpdateStatusLabel(Label_Status_Requesting);

            // Each call makes a new loader; the earlier loader loses its handlers, so a slow
            // response from an older address cannot rebind the lists.
            if (_loader != null)
            {
                _loader.DownloadMetadataSuccess -= loader_DownloadMetadataComplete;
                _loader.DownloadMetadataFail -= loader_DownloadMetadataFail;
            }
            _loader = new ODataDataSource.MetadataLoader(uri);
            _loader.DownloadMetadataSuccess += new DownloadStringCompletedEventHandler(loader_DownloadMetadataComplete);
            _loader.DownloadMetadataFail += new UnhandledExceptionEventHandler(loader_DownloadMetadataFail);

            //Send request
            _loader.RequestMetaData();
        }
        
        /// <summary>
        /// Bind models list to treeview
        /// </summary>
        void BindModelstList()
        {                                  
            // Must run before CreateFieldsMap, because PreSelectModels checks the nodes that later
            // pick which fields list is shown.
            Models.DataSource = _wrapper.EntityTypes;
            Models.DataBind();

            PreSelectModels();

            //generate fields map for each entity-type, and bind it to a relevant TreeView
            CreateFieldsMap();

            //Pre select fields for each model having selected
            if (PreSelectFields())
            {
                SelectFirstField(Models.CheckedNodes.FirstOrDefault());
            }
        }

        void DisposeFields()
        {
            // Clearing the map and the container together keeps every fields list keyed by exactly
            // one model after a reload.
            Fields.Clear();

            if (_selectedFieldsList != null)
            {
                _selectedFieldsList.Visible = false;
                _selectedFieldsList = null;
            }

            _fieldsContainer.Controls.Clear();
        }

        void CreateFieldsMap()
        {
            DisposeFields();

            foreach (var entity in _wrapper.EntityTypes)
            {
                //each fields list for a model
                var fieldsList = InitFieldsList(entity);

                // Duplicate entity type names would throw ArgumentException here.
                Fields.Add(entity, fieldsList);

                fieldsList.Click += Field_Click;
                fieldsList.Check += Field_Check;
                // the follow handler re-checks the model when a field gets checked while none is checked
                fieldsList.BeforeCheck += Field_BeforeCheck;
            }            
        }

        private TreeViewControl InitFieldsList(string entity)
        {
            TreeViewControl fieldsList = new TreeViewControl()
            {
                Name = entity + "Fields",
                Caption = "Select Model Fields",                
                EnableCheckAll = true,
                Size = new System.Drawing.Size(194, 254),
                Visible = false
            };

            fieldsList.Initialize();

            // Added hidden; all lists share one container, and only the one for the clicked or
            // first checked model is shown.
            _fieldsContainer.Controls.Add(fieldsList);
            BindFieldsList(fieldsList, entity);

            return fieldsList;
        }

        void BindFieldsList(TreeViewControl fields, string field)
        {
            string[] dataSource = _wrapper.GetFieldsByType(field);

            fields.DataSource = dataSource;
            fields.DataBind();
        }

        #endregion -- Private helper methods -- 

        #region -- Event handlers -- 
        protected void Models_Click(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (_selectedFieldsList != null)
            {
                _selectedFieldsList.Visible = false;
            }

            var model = e.Node.Text;
            // Throws KeyNotFoundException if the tree holds a model not in the map, for example a
            // click before metadata has loaded.
            _selectedFieldsList = Fields[model];
            _selectedFieldsList.Visible = true;
        }

        /// <summary>
        /// Models node checked/unchecked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Models_Check(object sender, TreeViewEventArgs e)
        {
            ((TreeViewControl)sender).SelectedNode = e.Node;

            // Next and Finish stay enabled only while at least one model is checked.
            ForwardsEnabled = FinishEnabled = _models.CheckedNodes.Count > 0;                        

            WizardForm.UpdateButtonsVisiblity();
        }

        /// <summary>
        /// Before new service call, clean the previous loaded data.
        /// eg: clean models tree
        /// </summary>
        void EmptyVisibleArea()
        {
            Models.Clear();

            if (_selectedFieldsList != null)
            {
                _selectedFieldsList.Visible = false;
            }
        }      

        /// <summary>
        /// After user change the service url, check if the Uri is new, query it.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void txtServiceUrl_TextChanged(object sender, EventArgs e)
        {
            // Runs on every keystroke, so typing an address sends one request per change.
            EmptyVisibleArea();
            QueryWebService(txtServiceUrl.Text);
        }

        /// <summary>
        /// Response error event when visit Uri failed or metadata format invalid
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void loader_DownloadMetadataFail(object sender, UnhandledExceptionEventArgs e)
        {
            EmptyVisibleArea();
            UpdateStatusLabel(Label_Status_Error);
        }

        /// <summary>
        /// e.Result rethrows any download error or cancellation, so this handler relies on the
        /// loader raising it only on success.
        /// </summary>
        protected void loader_DownloadMetadataComplete(object sender, DownloadStringCompletedEventArgs e)
        {
            _wrapper = new ODataDataSource.MetadataWrapper();
            _wrapper.ParseException += new UnhandledExceptionEventHandler(wrapper_ParseException);
            _parseFailed = false;
            _wrapper.LoadData(e.Result);
            if (_parseFailed) return;

            // Shared with the form so later steps use the same parsed metadata.
            WizardForm.Wrapper = _wrapper;

            UpdateStatusLabel(Label_Status_Completed);

            //populate data to controls
            BindModelstList();
        }

        protected void wrapper_ParseException(object sender, UnhandledExceptionEventArgs e)
        {
            //Handle the parse error as a failed download
            _parseFailed = true;
            loader_DownloadMetadataFail(this, e);
        }

        /// <summary>
        /// Select a model's fields which tab the model selected.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Field_Click(object sender, TreeNodeMouseClickEventArgs e)
        {
            // Alternates between toggling the node and ignoring the next click, working with the
            // flip in Field_Check.
            if (shouldCheckNodeOnSelect)
            {
                shouldCheckNodeOnSelect = false;
                e.Node.Checked = !e.Node.Checked;                
            }
            else
            {
                shouldCheckNodeOnSelect = true;
            }
        }

        /// <summary>
        /// When the model can be unchecked when it is the only checked model
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Field_BeforeCheck(object sender, TreeViewCancelEventArgs e)
        {
            var fieldsList = (TreeViewControl)sender;

            // Checking the first field of an empty list checks the model currently selected in the
            // model tree.
            if (fieldsList.CheckedNodes.Count == 0 && Models.SelectedNode != null)
            {
                Models.SelectedNode.Checked = true;
            }
        }

        /// <summary>
        /// Check or uncheck model and fields binded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Field_Check(object sender, TreeViewEventArgs e)
        {
            var fieldsList = (TreeViewControl)sender;

            // Unchecking the last field also unchecks the selected model, keeping models and
            // fields in step.
            if (fieldsList.CheckedNodes.Count == 0 && Models.SelectedNode != null)
            {
                Models.SelectedNode.Checked = false;
            }

            shouldCheckNodeOnSelect = !shouldCheckNodeOnSelect;
        }
        
        #endregion -- Event handlers --       

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        //Component Initialization
        private void InitializeComponent()
        {
            lblStatus = new Label();
            lblServiceUrl = new Label();
            txtServiceUrl = new TextBox();
            _models = new TreeViewControl();
            chkJSONP = new CheckBox();
            SuspendLayout();
            // 
            // lblStatus
            // 
            lblStatus.AutoSize = true;
            lblStatus.Location = new Point(104, 10);
            lblStatus.Name = "lblStatus";
            lblStatus.Size = new Size(0, 13);
            lblStatus.TabIndex = 3;
            // 
            // lblServiceUrl
            // 
            lblServiceUrl.AutoSize = true;
            lblServiceUrl.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            lblServiceUrl.Location = new Point(12, 10);
            lblServiceUrl.Name = "lblServiceUrl";
            lblServiceUrl.Size = new Size(97, 15);
            lblServiceUrl.TabIndex = 1;
            lblServiceUrl.Text = "Enter service url:";
            // 
            // txtServiceUrl
            // 
            txtServiceUrl.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            txtServiceUrl.Location = new Point(15, 26);
            txtServiceUrl.Name = "txtServiceUrl";
            txtServiceUrl.Size = new Size(349, 21);
            txtServiceUrl.TabIndex = 0;
            // 
            // _models
            // 
            _models.Caption = "Select Model";
            _models.CheckedNodes = null;
            _models.DataSource = null;
            _models.EnableCheckAll = false;
            _models.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            _models.Location = new Point(15, 61);
            _models.Name = "_models";
            _models.SelectedNode = null;
            _models.Size = new Size(201, 249);
            _models.TabIndex = 4;
            // 
            // chkJSONP
            // 
            chkJSONP.AutoSize = true;
            chkJSONP.Checked = true;
            chkJSONP.CheckState = CheckState.Checked;
            chkJSONP.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            chkJSONP.Location = new Point(370, 28);
            chkJSONP.Name = "chkJSONP";
            chkJSONP.Size = new Size(91, 19);
            chkJSONP.TabIndex = 5;
            chkJSONP.Text = "Use JSONP";
            chkJSONP.UseVisualStyleBackColor = true;
            // 
            // DefineModel
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(chkJSONP);
            Controls.Add(_models);
            Controls.Add(lblStatus);
            Controls.Add(lblServiceUrl);
            Controls.Add(txtServiceUrl);
            Name = "DefineModel";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
