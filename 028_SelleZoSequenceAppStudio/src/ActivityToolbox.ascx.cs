/*
 * Builds the workflow designer's activity toolbox: the items it offers, the categories they fall
 * into, and which category tabs are shown. Before the control is first used, one provider is
 * registered with the shared toolbox service. On first request, that provider collects three kinds
 * of items into one list sorted by display name: activity types, activity snippet templates, and
 * diagram element templates. Each item kind copies its id, category, name, description and image
 * into fields that survive serialization under the keys "ToolId" and "Category". When a tab is
 * created, the control reads the designer options to decide whether that tab is active and whether
 * it is dropped.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using SelleZo.Sequence.AppStudio.DesignerOption;
using SelleZo.Sequence.AppStudio.Templating;
using SelleZo.Sequence.Design.Services;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Diagrams.Templating;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Design.Web.UI.Shell;
using System.Collections.Generic;
using SelleZo.Sequence.Diagrams;
using ToolboxItem = System.Drawing.Design.ToolboxItem;
using IToolboxItemProvider = SelleZo.Sequence.Design.Web.UI.Shell.IToolboxItemProvider;
using ToolboxService = SelleZo.Sequence.Design.Web.UI.Shell.ToolboxService;

namespace SelleZo.Sequence.AppStudio
{
    public partial class ActivityToolbox : SelleZo.Sequence.Design.Web.UI.SequenceUserControl
    {
        /// <summary>
        /// The static constructor runs once per type before the control is first used, so the
        /// toolbox service is registered before any instance builds its tabs.
        /// </summary>
        static ActivityToolbox()
        {
            ActivityToolboxHelper.EnsureToolboxRegistered();
        }

        public bool IsReadOnly
        {
            get { return SequenceWorkflowDesigner.IsReadOnly; }
            set { SequenceWorkflowDesigner.IsReadOnly = value; }
        }

        protected void ToolboxTabCreating(object sender, SelleZo.Sequence.Design.Web.UI.WebControls.ToolboxTabCreatingEventArgs e)
        {
            // The category state comes from the current workflow designer's options, so showing or
            // hiding a category there changes which tabs appear.
            ToolboxCategoryState categoryState = (GetService<IDesignerOptionServiceWrapper>()
                .GetWorkflowDesigner().DesignerOptions as WorkflowDesignerOptions)
                .GetCategoryState(e.Tab.Category);
            e.Tab.Active = categoryState.Active;
            // A tab is dropped only when it may be cancelled and its category is set invisible; a
            // tab that cannot be cancelled is kept even if its category is hidden.
            e.Cancel = e.Tab.IsCancellable && categoryState.Visible == false;
        }
    }

    internal sealed class ActivityToolboxHelper
    {
        /// <summary>
        /// Shared by all threads in the application domain; set once the provider is registered and
        /// never reset.
        /// </summary>
        private static bool registered = false;
        private static object lockObject = new object();

        /// <summary>
        /// Double-checked locking: the outer test skips the lock once registration is done, and the
        /// inner test stops a second thread that waited on the lock from registering again.
        /// </summary>
        internal static void EnsureToolboxRegistered()
        {
            if (!registered)
            {
                lock (lockObject)
                {
                    if (!registered)
                    {
                        // Registers one provider under this name; the provider builds no items
                        // until Items or Categories is first read.
                        ToolboxService.RegisterToolboxService("Sequence.WorkflowDesigner", ToolboxService.Create(new ActivityToolboxItemProvider()));
                        registered = true;
                    }
                }
            }
        }
    }

    public class ActivityToolboxItem : ToolboxItem, IToolboxItem
    {
        private string toolId;
        private string category;

        /// <summary>
        /// Name, description and bitmap are taken from attributes on the activity type when
        /// present; otherwise the base item's values are kept.
        /// </summary>
        public ActivityToolboxItem(Type type, string toolId, string category)
            : base(type)
        {
            this.toolId = toolId;
            this.category = category;

            DisplayNameAttribute dn = AttributeUtil.GetAttribute<DisplayNameAttribute>(type);
            if (dn != null)
                DisplayName = dn.DisplayName;

            DescriptionAttribute desc = AttributeUtil.GetAttribute<DescriptionAttribute>(type);
            if (desc != null)
                Description = desc.Description;

            ToolboxBitmapAttribute map = AttributeUtil.GetAttribute<ToolboxBitmapAttribute>(type);
            if (map != null)
                Bitmap = map.GetImage(type, true) as Bitmap;
        }

        /// <summary>
        /// Deserialization constructor: the fields are filled from the stored "ToolId" and
        /// "Category" values by the Deserialize override.
        /// </summary>
        private ActivityToolboxItem(SerializationInfo info, StreamingContext context)
        {
            this.toolId = null;
            Deserialize(info, context);
        }

        public string ToolId
        {
            get { return toolId; }
        }

        public string Category
        {
            get { return category; }
        }

        /// <summary>
        /// The keys written here must match those read in Deserialize, or restored items lose their
        /// id and category.
        /// </summary>
        protected override void Serialize(SerializationInfo info, StreamingContext context)
        {
            base.Serialize(info, context);
            info.AddValue("ToolId", this.toolId);
            info.AddValue("Category", this.category);
        }

        protected override void Deserialize(SerializationInfo info, StreamingContext context)
        {
            base.Deserialize(info, context);
            toolId = info.GetString("ToolId");
            category = info.GetString("Category");
        }

        /// <summary>
        /// The explicit interface members expose the base item's properties to the toolbox shell.
        /// </summary>
        string IToolboxItem.DisplayName
        {
            get { return DisplayName; }
        }

        string IToolboxItem.Description
        {
            get { return Description; }
        }

        System.Drawing.Bitmap IToolboxItem.Bitmap
        {
            get { return Bitmap; }
        }
    }

    public class ActivitySnippetToolboxItem : ToolboxItem, IToolboxItem
    {
        private string toolId;
        private string category;

        /// <summary>
        /// A blank category falls back to "Snippets" and a blank display name falls back to the
        /// template's Name; the description is only replaced when the template supplies one.
        /// </summary>
        internal ActivitySnippetToolboxItem(ActivityTemplateBuilderInfo template)
            : base(template.ActivityType)
        {
            this.toolId = template.Id.ToString();
            if (string.IsNullOrEmpty(template.Category))
                this.category = "Snippets";
            else
                this.category = template.Category;

            if (string.IsNullOrEmpty(template.DisplayName))
                DisplayName = template.Name;
            else
                DisplayName = template.DisplayName;

            if (!string.IsNullOrEmpty(template.ToolboxDescription))
                Description = template.ToolboxDescription;

            // The image comes from the builder registered for this template's Id, not from the
            // activity type's attributes.
            Bitmap map = ActivityTemplateBuilderManager.Instance.GetTemplateBuilder(template.Id).GetToolboxImage();
            if (map != null)
                Bitmap = map;
        }

        private ActivitySnippetToolboxItem(SerializationInfo info, StreamingContext context)
        {
            Deserialize(info, context);
        }

        public string ToolId
        {
            get { return toolId; }
        }

        public string Category
        {
            get { return category; }
        }

        protected override void Serialize(SerializationInfo info, StreamingContext context)
        {
            base.Serialize(info, context);
            info.AddValue("ToolId", this.toolId);
            info.AddValue("Category", this.category);
        }

        protected override void Deserialize(SerializationInfo info, StreamingContext context)
        {
            base.Deserialize(info, context);
            toolId = info.GetString("ToolId");
            category = info.GetString("Category");
        }

        string IToolboxItem.DisplayName
        {
            get { return DisplayName; }
        }

        string IToolboxItem.Description
        {
            get { return Description; }
        }

        System.Drawing.Bitmap IToolboxItem.Bitmap
        {
            get { return Bitmap; }
        }
    }

    public class DiagramElementTemplateToolboxItem : ToolboxItem, IToolboxItem
    {
        private string toolId;
        private string category;

        /// <summary>
        /// Every such item is based on ContainerWorkflowDiagramElement, so items differ only by
        /// template id, category, name and image; a blank category falls back to "Containers".
        /// </summary>
        internal DiagramElementTemplateToolboxItem(DiagramElementTemplateBuilderInfo template)
            : base(typeof(ContainerWorkflowDiagramElement))
        {
            this.toolId = template.Id.ToString();

            if (string.IsNullOrEmpty(template.Category))
                this.category = "Containers";
            else
                this.category = template.Category;

            DisplayName = string.IsNullOrEmpty(template.DisplayName) ? template.Name : template.DisplayName;

            Bitmap map = DiagramElementTemplateBuilderManager.Instance.GetTemplateBuilder(template.Id).GetToolboxImage();
            if (map != null)
                Bitmap = map;
        }

        private DiagramElementTemplateToolboxItem(SerializationInfo info, StreamingContext context)
        {
            Deserialize(info, context);
        }

        public string ToolId
        {
            get { return toolId; }
        }

        public string Category
        {
            get { return category; }
        }

        protected override void Serialize(SerializationInfo info, StreamingContext context)
        {
            base.Serialize(info, context);
            info.AddValue("ToolId", this.toolId);
            info.AddValue("Category", this.category);
        }

        protected override void Deserialize(SerializationInfo info, StreamingContext context)
        {
            base.Deserialize(info, context);
            toolId = info.GetString("ToolId");
            category = info.GetString("Category");
        }

        string IToolboxItem.DisplayName
        {
            get { return DisplayName; }
        }

        string IToolboxItem.Description
        {
            get { return Description; }
        }

        System.Drawing.Bitmap IToolboxItem.Bitmap
        {
            get { return Bitmap; }
        }
    }

    public class ActivityToolboxItemProvider : IToolboxItemProvider
    {
        private List<IToolboxItem> items = null;

        public ActivityToolboxItemProvider()
        {
        }

        /// <summary>
        /// Order is "Human" and "Flow" first, then the rest alphabetically with duplicates dropped,
        /// and "BPMN" last when any item uses it. For example, item categories Flow, BPMN, Data and
        /// Human give Human, Flow, Data, BPMN.
        /// </summary>
        public IEnumerable<string> Categories
        {
            get
            {
                EnsureItems();

                // The test for "BPMN" ignores case, and so does the filter below, so an item
                // category spelled "bpmn" also moves the tab to the end.
                if (items.FirstOrDefault(t => t.Category.Equals("BPMN", StringComparison.OrdinalIgnoreCase)) != null)
                {
                    return
                        new List<string>() { "Human", "Flow" }
                            .Concat(
                                items
                                    .Where(t => !t.Category.Equals("BPMN", StringComparison.OrdinalIgnoreCase))
                                    .Select(t => t.Category)
                                    .OrderBy(c => c)
                            )
                            .Distinct()
                            .Concat
                                (
                                    new string[]
                                        {
                                            "BPMN",
                                        }
                                );
                }
                else
                {
                    return
                        new List<string>() { "Human", "Flow" }
                            .Concat(
                                items
                                    .Select(t => t.Category)
                                    .OrderBy(c => c)
                            )
                            .Distinct();
                }
            }
        }

        public IEnumerable<IToolboxItem> Items
        {
            get
            {
                EnsureItems();

                return items;
            }
        }

        /// <summary>
        /// Builds the list once per provider and caches it; later calls return the same list.
        /// </summary>
        private void EnsureItems()
        {
            if (items == null)
            {
                var unsortedItems = new List<IToolboxItem>();
                foreach (Type type in WorkflowRuntime.Engine.GetServiceWithCheck<IWorkflowDefinitionService>().Factory.GetActivityTypes())
                {
                    // Types without a CategoryAttribute go under "General".
                    string category = "General";
                    CategoryAttribute cat = AttributeUtil.GetAttribute<CategoryAttribute>(type);
                    if (cat != null)
                        category = cat.Category;

                    ToolboxItemAttribute toolboxAttr = AttributeUtil.GetAttribute<ToolboxItemAttribute>(type);
                    // A type is kept if it has no ToolboxItemAttribute or one that names an item
                    // type; an attribute with an empty type name removes the type from the
                    // toolbox.
                    if (toolboxAttr == null || !string.IsNullOrEmpty(toolboxAttr.ToolboxItemTypeName))
                    {
                        // Types without activity metadata are skipped; the tool id is the metadata
                        // Guid, parsed and printed again in the standard Guid format.
                        if (WfUtil.GetActivityMetadata(type, true) != null)
                            unsortedItems.Add(new ActivityToolboxItem(type, new System.Guid(WfUtil.GetActivityMetadata(type).Guid).ToString(), category));
                    }
                }

                foreach (ActivityTemplateBuilderInfo ai in ActivityTemplateBuilderManager.Instance.GetTemplateBuilders())
                {
                    unsortedItems.Add(new ActivitySnippetToolboxItem(ai));
                }

                // Diagram element templates marked Hidden are left out; all snippet templates
                // above are included.
                foreach (DiagramElementTemplateBuilderInfo ai in DiagramElementTemplateBuilderManager.Instance.GetTemplateBuilders())
                {
                    if (!ai.Hidden)
                        unsortedItems.Add(new DiagramElementTemplateToolboxItem(ai));
                }

                // The three kinds are mixed and sorted by display name only; OrderBy keeps the
                // gathering order for equal names.
                items = unsortedItems.OrderBy(ai => ai.DisplayName).ToList();
            }
        }
    }
}
