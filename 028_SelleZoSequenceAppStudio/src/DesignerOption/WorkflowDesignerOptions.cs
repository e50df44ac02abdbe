/*
 * Holds the workflow designer's display settings as named values, read through the base Get with a
 * default and written through Set, and works out which toolbox categories are shown for each
 * toolbox. Two static preset instances, built by a private subclass with DisplayMode 0 and 1,
 * stand for the Basic and Advanced modes; any other mode reads its user interface flag and toolbox
 * name from stored values. Category lookups check the stored Categories collection first and then
 * fall back to static per-toolbox defaults, so a state comes back for any name even when nothing
 * was saved.
 */
#region Using Directives

using System;
using System.Security;
using SelleZo.Sequence.Diagrams.Web;
using SelleZo.Sequence.Design;
using SelleZo.Sequence.Design.Services;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Diagrams;
using SelleZo.Sequence.Web;

#endregion

namespace SelleZo.Sequence.AppStudio.DesignerOption
{
    #region WorkflowDesignerOptions

    [Serializable]
    public class WorkflowDesignerOptions : DesignerOptions
    {
        #region static fields

        /// <summary>
        /// These presets are reference values: their DisplayMode of 0 or 1 is what
        /// UseAdvancedUserInterface and the settings control compare against.
        /// </summary>
        static readonly PredefinedWorkflowDesignerOptions basicOptions = new PredefinedWorkflowDesignerOptions(0);
        static readonly PredefinedWorkflowDesignerOptions advancedOptions = new PredefinedWorkflowDesignerOptions(1);
        /// <summary>
        /// These are the toolbox ids that the category lookups branch on; any id other than the
        /// basic and advanced ones is treated like the custom toolbox.
        /// </summary>
        internal const string BasicToolboxId = "Sequence.WorkflowDesigner.Basic";
        internal const string AdvancedToolboxId = "Sequence.WorkflowDesigner.Advanced";
        internal const string CustomToolboxId = "Sequence.WorkflowDesigner";
        /// <summary>
        /// Default category states per toolbox, filled once by the static constructor;
        /// GetDefaultCategoryState returns their entries directly, not copies.
        /// </summary>
        static readonly ToolboxCategoryStateCollection BasicCategoriesState = new ToolboxCategoryStateCollection();
        static readonly ToolboxCategoryStateCollection AdvancedCategoriesState = new ToolboxCategoryStateCollection();

        /// <summary>
        /// Static field initializers run before this body, so both collections exist when entries
        /// are added; the basic toolbox gets three defaults and the advanced toolbox only BPMN.
        /// </summary>
        static WorkflowDesignerOptions()
		{
			BasicCategoriesState.Add(new ToolboxCategoryState("Human", true, true));
			BasicCategoriesState.Add(new ToolboxCategoryState("Server Side", true, true));
			BasicCategoriesState.Add(new ToolboxCategoryState("BPMN", true, false));

            AdvancedCategoriesState.Add(new ToolboxCategoryState("BPMN", false, false));
        }
		#endregion

		#region static properties

		public static WorkflowDesignerOptions Basic
		{
			get
			{
                return basicOptions;
			}
		}

        public static WorkflowDesignerOptions Advanced
        {
            get
            {
                return advancedOptions;
            }
        }
        #endregion

        #region properties

        public byte DisplayMode
        {
            get
            {
                return this.Get<byte>("DisplayMode", 0);
            }
            set
            {
                this.Set<byte>("DisplayMode", value);
            }
        }
        public bool DisplayComments
        {
            get
            {
                return this.Get("DisplayComments", true);
            }
            set
            {
                this.Set("DisplayComments", value);
            }
        }

        public bool DisplaySourceControl
        {
            get
            {
                return this.Get("DisplaySourceControl", true);
            }
            set
            {
                this.Set("DisplaySourceControl", value);
            }
        }

        public bool DisplaySwimlanes
        {
            get
            {
                return this.Get("DisplaySwimlanes", true);
            }
            set
            {
                this.Set("DisplaySwimlanes", value);
            }
        }

        public bool DisplayLabels
        {
            get
            {
                return this.Get("DisplayLabels", true);
            }
            set
            {
                this.Set("DisplayLabels", value);
            }
        }

        public bool DisplayActivityDescription
        {
            get
            {
                return this.Get("DisplayActivityDescription", true);
            }
            set
            {
                this.Set("DisplayActivityDescription", value);
            }
        }

        public decimal Zoom
        {
            get
            {
                return this.Get<decimal>("Zoom", 1);
            }
            set
            {
                this.Set("Zoom", value);
            }
        }

		public LinkStyle LinkStyle
		{
			get
			{
				return this.Get("LinkStyle", LinkStyle.EntityRelation);
			}
			set
			{
				this.Set("LinkStyle", value);
			}
		}

        public bool UseAdvancedUserInterface
        {
            get
            {
                // The mode is checked first: the Basic preset's mode always yields false and the
                // Advanced preset's mode always yields true, so the stored flag matters only in
                // other modes. For example, DisplayMode 1 returns true even if false was stored.
                if (this.DisplayMode == Basic.DisplayMode)
                    return false;
                else if (this.DisplayMode == Advanced.DisplayMode)
                    return true;
                else
                    return this.Get<bool>("UseAdvancedUserInterface", false);
            }
            set
            {
                this.Set("UseAdvancedUserInterface", value);
            }
        }

        public bool ShowGridLines
        {
            get
            {
                return this.Get<bool>("ShowGridLines", false);
            }
            set
            {
                this.Set("ShowGridLines", value);
            }
        }

		public bool HideActivitiesPane
		{
			get
			{
				return this.Get("HideActivitiesPane", false);
			}
			set
			{
				this.Set("HideActivitiesPane", value);
			}
		}

       public bool HidePropertiesPane
        {
            get
            {
                return this.Get("HidePropertiesPane", true);
            }
            set
            {
                this.Set("HidePropertiesPane", value);
            }
        }

        public string ToolboxId
        {
            get
            {
                // Basic and Advanced modes map to fixed ids and ignore the stored value; other
                // modes read the value stored under "ToolboxName", falling back to
                // CustomToolboxId. The setter writes only that stored value.
                return this.DisplayMode == DesignerDisplayMode.Basic ? BasicToolboxId :
                       this.DisplayMode == DesignerDisplayMode.Advanced ? AdvancedToolboxId :
                       this.Get<string>("ToolboxName", CustomToolboxId);
            }
            set
            {
                this.Set("ToolboxName", value);
            }
        }

        public ToolboxCategoryStateCollection Categories
        {
            get
            {
                // When nothing is stored, a new collection with the change handler attached is
                // built and passed to Get as its default.
                var itemCollection = this.Get<ToolboxCategoryStateCollection>("Categories");
                if (itemCollection == null)
                {
                    itemCollection = new ToolboxCategoryStateCollection();
                    itemCollection.CollectionChanged += collection_CollectionChanged;
                }

                return this.Get("Categories", itemCollection);
            }
            set
            {
                // The handler is detached from the old collection before replacement, so the old
                // collection no longer raises Categories property changes.
                var itemCollection = this.Get<ToolboxCategoryStateCollection>("Categories");
                if (itemCollection != null)
                {
                    itemCollection.CollectionChanged -= collection_CollectionChanged;
                }

                // A null value becomes an empty collection, so a set never stores null.
                itemCollection = value ?? new ToolboxCategoryStateCollection();
                itemCollection.CollectionChanged += collection_CollectionChanged;

                this.Set("Categories", itemCollection);
            }
        }

        /// <summary>
        /// Turns each CollectionChanged event of the stored collection into a property change
        /// notice for Categories.
        /// </summary>
        void collection_CollectionChanged(object sender, EventArgs e)
        {
            this.OnPropertyChanged("Categories");
        }

        #endregion

        #region public methods

        /// <summary>
        /// Performs the same lookup as the public overload, but for a caller-given toolbox id; the
        /// settings grid uses it to show a mode before that mode is saved.
        /// </summary>
        internal ToolboxCategoryState GetCategoryState(string categotyName, string toolBoxId)
        {
            ToolboxCategoryState state = this.Categories[categotyName];
            if (state != null)
            {
                return this.GetCategoryState(state, toolBoxId);
            }
            else
            {
                return this.GetDefaultCategoryState(categotyName, toolBoxId);
            }
        }

        /// <summary>
        /// A stored state is adjusted for the current toolbox by the private overload; if nothing
        /// is stored, that toolbox's default is used.
        /// </summary>
        public ToolboxCategoryState GetCategoryState(string categotyName)
        {
            ToolboxCategoryState state = this.Categories[categotyName];
            if (state != null)
            {
                return this.GetCategoryState(state, this.ToolboxId);
            }
            else
            {
                return this.GetDefaultCategoryState(categotyName, this.ToolboxId);
            }
        }

        /// <summary>
        /// Builds the state for a category that has nothing stored. For example, "Human" in the
        /// basic toolbox returns the shared default (true, true), while an unlisted name gives
        /// (false, false) there and (true, false) in the advanced or custom toolbox.
        /// </summary>
        private ToolboxCategoryState GetDefaultCategoryState(string categotyName, string toolBoxId)
        {
            ToolboxCategoryState state = null;
            if (toolBoxId == BasicToolboxId)
            {
                state = BasicCategoriesState[categotyName];
                if (state != null)
                {
                    return state;
                }
                else
                {
                    return new ToolboxCategoryState(categotyName, false, false);
                }
            }
            else if (toolBoxId == AdvancedToolboxId)
            {
                // The advanced toolbox differs from the custom one only for BPMN, whose default
                // has both flags false.
                state = AdvancedCategoriesState[categotyName];
                if (state != null)
                {
                    return state;
                }
                else
                {
                    return new ToolboxCategoryState(categotyName, true, false);
                }
            }
            else
            {
                return new ToolboxCategoryState(categotyName, true, false);
            }
        }

        /// <summary>
        /// Merges a stored state with the toolbox's defaults and returns a new state, except for
        /// the custom toolbox, which gets the stored state itself. In the basic toolbox, a state
        /// found among the basic defaults (as the collection's Contains decides) keeps its third
        /// flag and gets true as its second, and any other state becomes (false, false). The
        /// advanced toolbox inverts this test, so states found among its defaults become (false,
        /// false).
        /// </summary>
        private ToolboxCategoryState GetCategoryState(ToolboxCategoryState categoryState, string toolBoxId)
        {
            if (toolBoxId == BasicToolboxId)
            {
                if (BasicCategoriesState.Contains(categoryState))
                {
                    return new ToolboxCategoryState(categoryState.Name, true, categoryState.Collapsed);
                }
                else
                {
                    return new ToolboxCategoryState(categoryState.Name, false, false);
                }
            }
            else if (toolBoxId == AdvancedToolboxId)
            {
                if (!AdvancedCategoriesState.Contains(categoryState))
                {
                    return new ToolboxCategoryState(categoryState.Name, true, categoryState.Collapsed);
                }
                else
                {
                    return new ToolboxCategoryState(categoryState.Name, false, false);
                }
            }
            else
            {
                return categoryState;
            }
        }
        #endregion
        #region Private Classes

        /// <summary>
        /// Used only to set DisplayMode when the Basic and Advanced presets are built; being
        /// private, it can be created only inside this class.
        /// </summary>
        private class PredefinedWorkflowDesignerOptions : WorkflowDesignerOptions
        {
            internal PredefinedWorkflowDesignerOptions(byte displayMode)
            {
                this.DisplayMode = displayMode;
            }
        }

        #endregion
    }
    #endregion
}
