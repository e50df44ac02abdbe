/*
 * Supports design-time editing of a data pager's field layout and of the control it pages.
 * RadDataPagerModes pairs each PagerMode value with a predicate that recognises a field layout and
 * an action that rebuilds the field collection into that layout. DeterminePagerMode reads a
 * pager's current mode through the predicates, and SetUpPagerFields writes a mode back through the
 * actions. RadDataPagerModesTypeConverter offers the modes as a fixed drop-down list.
 * RadDataPagerPagedControlEditor lists the IDs of pageable containers visible from the pager and
 * writes the chosen one into PagedControlID.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using System.ComponentModel.Design;
using System.Web.UI;
using SelleZo.Rad.Web.UI;
using System.ComponentModel.Design.Serialization;
using System.Windows.Forms;
using SelleZo.Rad.Web.UI.Functions;
using Control = System.Web.UI.Control;


namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// Wraps one PagerMode and, through two static lookup tables, both recognises that mode in an
    /// existing field collection and produces it in a new one.
    /// </summary>
    internal class RadDataPagerModes
    {
        /// <summary>
        /// None mode is recognised only by an empty collection, and any field at all rules it out.
        /// </summary>
        static TFunc<RadDataPagerFieldCollection, bool> isNoneMode = 
            delegate(RadDataPagerFieldCollection fields)
            {
                return fields.Count == 0;
            };
        static TFunc<RadDataPagerFieldCollection, bool> isNextPrevMode = 
            delegate(RadDataPagerFieldCollection fields)
            {
                // Position matters: field 0 must be a NextPrev button and field 1 a
                // NextPrevNumeric button, so the same two buttons in reverse order do not match.
                if (fields.Count != 2) return false;
                RadDataPagerButtonField button1 = fields[0] as RadDataPagerButtonField;
                if (button1 == null || button1.FieldType != PagerButtonFieldType.NextPrev) return false;
                RadDataPagerButtonField button2 = fields[1] as RadDataPagerButtonField;
                if (button2 == null || button2.FieldType != PagerButtonFieldType.NextPrevNumeric) return false;

                return true;
            };
        static TFunc<RadDataPagerFieldCollection, bool> isNumericMode = 
            delegate(RadDataPagerFieldCollection fields)
            {
                // Exactly one field, and it must be a button field of type Numeric; a single
                // slider or page-size field fails here.
                if (fields.Count != 1) return false;
                RadDataPagerButtonField button1 = fields[0] as RadDataPagerButtonField;
                if (button1 == null || button1.FieldType != PagerButtonFieldType.Numeric) return false;
                return true;
            };
        static TFunc<RadDataPagerFieldCollection, bool> isSliderMode = 
            delegate(RadDataPagerFieldCollection fields)
            {
                if (fields.Count != 1) return false;
                if (!(fields[0] is RadDataPagerSliderField)) return false;
                return true;
            };
        static TFunc<RadDataPagerFieldCollection, bool> isNextPrevAndNumericMode = 
            delegate(RadDataPagerFieldCollection fields)
            {
                // Expects the layout that applyNextPrevAndNumericMode builds: NextPrev, Numeric,
                // NextPrevNumeric, PageSize. The outer pair is checked at indexes 0 and 2 because
                // the numeric button sits between them.
                if (fields.Count != 4) return false;

                // The owner is needed to build the temporary sub-collections handed to the simpler
                // checks, which reuses their rules rather than repeating them.
                RadDataPager rdp = fields[0].Owner;
                TFunc<RadDataPagerFieldCollection, bool> nextPrevModeCheck = isNextPrevMode;
                // The collection initializer calls Add for fields[0] and fields[2], in that order,
                // so the NextPrev check sees them at indexes 0 and 1.
                if (!nextPrevModeCheck.Invoke(new RadDataPagerFieldCollection(rdp) { fields[0], fields[2] } ))
                    return false;
                TFunc<RadDataPagerFieldCollection, bool> numericModeCheck = isNumericMode; 
                if (!numericModeCheck.Invoke(new RadDataPagerFieldCollection(rdp) { fields[1] }) )
                    return false;

                if (!(fields[3] is RadDataPagerPageSizeField))
                    return false;

                return true;
            };
        static TFunc<RadDataPagerFieldCollection, bool> isGoToPageMode =
            delegate(RadDataPagerFieldCollection fields)
            {
                if (fields.Count != 1) return false;
                if (fields[0] is RadDataPagerGoToPageField) return true;
                return false;
            };
        static TFunc<RadDataPagerFieldCollection, bool> isNumericPageSizeMode = 
            delegate(RadDataPagerFieldCollection fields)
            {
                if (fields.Count != 1) return false;
                if (fields[0] is RadDataPagerNumericPageSizeField ) return true;
                return false;
            };
        static TFunc<RadDataPagerFieldCollection, bool> isAdvancedMode =
            delegate(RadDataPagerFieldCollection fields)
            {
                // Two fields in fixed order: a GoToPage field first, then a NumericPageSize field.
                if (fields.Count != 2) return false;
                
                RadDataPager rdp = fields[0].Owner;
                TFunc<RadDataPagerFieldCollection, bool> gotoPageCheck = isGoToPageMode;
                if (!gotoPageCheck.Invoke(new RadDataPagerFieldCollection(rdp) { fields[0] }))
                    return false;

                TFunc<RadDataPagerFieldCollection, bool> numericPageSizer = isNumericPageSizeMode;
                if (!numericPageSizer.Invoke(new RadDataPagerFieldCollection(rdp) { fields[1] }))
                    return false;

                return true;
            };
        
        static TFunc<RadDataPagerFieldCollection, bool> isNextPrevNumericAndAdvancedMode = 
            delegate(RadDataPagerFieldCollection fields)
            {
                // Five fields in the order applyNextPrevNumericAndAdvancedMode builds: indexes 0
                // and 2 form the next/previous pair, index 1 is the numeric button, and indexes 3
                // and 4 form the advanced pair.
                if (fields.Count != 5) return false;

                RadDataPager rdp = fields[0].Owner;
                TFunc<RadDataPagerFieldCollection, bool> nextPrevModeCheck = isNextPrevMode;
                if (!nextPrevModeCheck.Invoke(new RadDataPagerFieldCollection(rdp) { fields[0], fields[2] }))
                    return false;
                TFunc<RadDataPagerFieldCollection, bool> numericModeCheck = isNumericMode;
                if (!numericModeCheck.Invoke(new RadDataPagerFieldCollection(rdp) { fields[1] }))
                    return false;

                TFunc<RadDataPagerFieldCollection, bool> advancedCheck = isAdvancedMode;
                if (!advancedCheck.Invoke(new RadDataPagerFieldCollection(rdp) { fields[3], fields[4] }))
                    return false;

                return true;
            };
                
        static Action<RadDataPagerFieldCollection> applyNoneMode =
            delegate(RadDataPagerFieldCollection fields)
            {
                // Empties the collection, which is exactly what isNoneMode recognises.
                fields.Clear();
                return;
            };
        static Action<RadDataPagerFieldCollection> applyNextPrevMode =
            delegate(RadDataPagerFieldCollection fields)
            {
                // Clearing first makes the result depend only on the mode and not on fields
                // already present, so the matching check succeeds afterwards.
                fields.Clear();
                RadDataPagerButtonField button1 = new RadDataPagerButtonField();
                button1.FieldType = PagerButtonFieldType.NextPrev;
                fields.Add(button1);

                RadDataPagerButtonField button2 = new RadDataPagerButtonField();
                button2.FieldType = PagerButtonFieldType.NextPrevNumeric;
                fields.Add(button2);
                return;
            };
        static Action<RadDataPagerFieldCollection> applyNumericMode =
            delegate(RadDataPagerFieldCollection fields)
            {
                fields.Clear();
                RadDataPagerButtonField button1 = new RadDataPagerButtonField();
                button1.FieldType = PagerButtonFieldType.Numeric;
                fields.Add(button1);
                return;
            };
        static Action<RadDataPagerFieldCollection> applySliderMode =
            delegate(RadDataPagerFieldCollection fields)
            {
                fields.Clear();
                RadDataPagerSliderField sliderField = new RadDataPagerSliderField();
                fields.Add(sliderField);
                return;
            };
        static Action<RadDataPagerFieldCollection> applyNextPrevAndNumericMode =
            delegate(RadDataPagerFieldCollection fields)
            {
                // Starts from the two-button layout [NextPrev, NextPrevNumeric]. Inserting at
                // index 1 gives [NextPrev, Numeric, NextPrevNumeric], and the page-size field
                // lands at index 3, matching isNextPrevAndNumericMode.
                applyNextPrevMode.Invoke(fields);
                RadDataPagerButtonField button = new RadDataPagerButtonField();
                button.FieldType = PagerButtonFieldType.Numeric;
                fields.Insert(1, button);   // insert in the middle
                RadDataPagerPageSizeField pageSizeField = new RadDataPagerPageSizeField();
                fields.Add(pageSizeField);  // add at the end
                return;
            };
        static Action<RadDataPagerFieldCollection> applyAdvancedMode =
            delegate(RadDataPagerFieldCollection fields)
            {
                fields.Clear();
                RadDataPagerGoToPageField goToPage = new RadDataPagerGoToPageField();
                fields.Add(goToPage);

                RadDataPagerNumericPageSizeField numPageSize = new RadDataPagerNumericPageSizeField();
                fields.Add(numPageSize);
                return;
            };
        static Action<RadDataPagerFieldCollection> applyNextPrevNumericAndAdvancedMode = 
            delegate(RadDataPagerFieldCollection fields)
            {
                // Same start and insert as the NextPrev-and-numeric layout. The two advanced
                // fields then go to indexes 3 and 4, giving five fields in the order
                // isNextPrevNumericAndAdvancedMode checks.
                applyNextPrevMode.Invoke(fields);
                RadDataPagerButtonField button = new RadDataPagerButtonField();
                button.FieldType = PagerButtonFieldType.Numeric;
                fields.Insert(1, button);   // insert in the middle

                RadDataPagerGoToPageField goToPage = new RadDataPagerGoToPageField();
                fields.Add(goToPage);
                RadDataPagerNumericPageSizeField numPageSize = new RadDataPagerNumericPageSizeField();
                fields.Add(numPageSize);
                return;                
            };
        
        /// <summary>
        /// The mode this instance applies and reports; it is set only by the constructor.
        /// </summary>
        PagerMode _mode;

        /// <summary>
        /// Keyed by boxed PagerMode values. Enum.GetValues also yields boxed values of the same
        /// enum, and those compare equal under Hashtable lookup.
        /// </summary>
        static Hashtable ChecksMapping;
        static Hashtable ActionsMapping;
        
        public RadDataPagerModes(PagerMode mode)
        {
            _mode = mode;
        }

        /// <summary>
        /// Static field initializers run before this body, so every delegate is already assigned
        /// when the tables store it. Hashtable.Add throws if one mode were registered twice.
        /// </summary>
        static RadDataPagerModes()
        {
            InitializeChecksMappings();
            InitializeActionsMappings();
        }

        static void InitializeActionsMappings()
        {
            ActionsMapping = new Hashtable();
            ActionsMapping.Add(PagerMode.None, applyNoneMode);
            ActionsMapping.Add(PagerMode.NextPrev, applyNextPrevMode);
            ActionsMapping.Add(PagerMode.Numeric, applyNumericMode);
            ActionsMapping.Add(PagerMode.Slider, applySliderMode);
            ActionsMapping.Add(PagerMode.NextPrevAndNumeric, applyNextPrevAndNumericMode);
            ActionsMapping.Add(PagerMode.Advanced, applyAdvancedMode);
            ActionsMapping.Add(PagerMode.NextPrevNumericAndAdvanced, applyNextPrevNumericAndAdvancedMode);
        }

        static void InitializeChecksMappings()
        {
            ChecksMapping = new Hashtable();
            ChecksMapping.Add(PagerMode.None, isNoneMode);
            ChecksMapping.Add(PagerMode.NextPrev, isNextPrevMode);
            ChecksMapping.Add(PagerMode.Numeric, isNumericMode);
            ChecksMapping.Add(PagerMode.Slider, isSliderMode);
            ChecksMapping.Add(PagerMode.NextPrevAndNumeric, isNextPrevAndNumericMode);
            ChecksMapping.Add(PagerMode.Advanced, isAdvancedMode);
            ChecksMapping.Add(PagerMode.NextPrevNumericAndAdvanced, isNextPrevNumericAndAdvancedMode);
        }

        /// <summary>
        /// Creates a pager, gives it a container-unique ID, and fills its fields for this
        /// instance's mode.
        /// </summary>
        public RadDataPager CreateDataPager(ISite site)
        {
            RadDataPager pager = new RadDataPager();
            // Fallback name, used when there is no site or the site offers no
            // INameCreationService.
            string name = "RadDataPager1";
            if (site != null)
            {
                INameCreationService ncs = (INameCreationService)site.GetService(typeof(INameCreationService));
                if (ncs != null)
                    name = ncs.CreateName(site.Container, typeof(RadDataPager));
            }

            pager.ID = name;
            SetUpPagerFields(pager);
            return pager;
        }

        /// <summary>
        /// Tests the pager's fields against each mode's predicate. The first mode that matches
        /// wins, and None is the result when none does.
        /// </summary>
        public static RadDataPagerModes DeterminePagerMode(RadDataPager pager)
        {
            PagerMode currentMode = PagerMode.None;
            // Enum.GetValues returns the values sorted by their underlying numbers, which fixes
            // the order in which the checks run.
            foreach (object mode in Enum.GetValues(typeof(PagerMode)))
            {
                if (((TFunc<RadDataPagerFieldCollection, bool>)ChecksMapping[mode]).Invoke(pager.Fields))
                {
                    // Parses the value's name back into a PagerMode, which yields the same value
                    // as a direct unboxing cast.
                    currentMode = (PagerMode)Enum.Parse(typeof(PagerMode), mode.ToString());
                    break;
                }
            }
            return new RadDataPagerModes(currentMode);
        }

        public void SetUpPagerFields(RadDataPager pager)
        {
            // The 'as' cast gives null for a mode with no action, and in that case the pager's
            // fields are left as they are.
            Action<RadDataPagerFieldCollection> modeAction = ActionsMapping[_mode] as Action<RadDataPagerFieldCollection>;
            if (modeAction != null)
                modeAction.Invoke(pager.Fields);
        }

        /// <summary>
        /// Returns the mode name. The type converter's default string conversion uses it, so this
        /// is the text the property grid displays for each choice.
        /// </summary>
        public override string ToString()
        {
            return _mode.ToString();
        }
    }

    /// <summary>
    /// Exposes RadDataPagerModes as a property-grid drop-down, with one entry per PagerMode value,
    /// and accepts mode names typed as strings.
    /// </summary>
    internal class RadDataPagerModesTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string);
        }

        /// <summary>
        /// Exclusive means only the listed values can be chosen, so free text is not offered as an
        /// alternative.
        /// </summary>
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override TypeConverter.StandardValuesCollection
            GetStandardValues(ITypeDescriptorContext context)
        {
            // Builds a new wrapper for each enum value, in Enum.GetValues order, which becomes the
            // drop-down order.
            ArrayList values = new ArrayList();
            foreach (object mode in Enum.GetValues(typeof(PagerMode)))
            {
                PagerMode parsedMode = (PagerMode)Enum.Parse(typeof(PagerMode), mode.ToString());
                values.Add(new RadDataPagerModes(parsedMode));
            }

            return new TypeConverter.StandardValuesCollection(values);
        }

        public override object ConvertFrom(ITypeDescriptorContext context,
    System.Globalization.CultureInfo culture, object value)
        {
            // Enum.Parse is case-sensitive here and throws ArgumentException for a string that is
            // neither a PagerMode name nor a number.
            return new RadDataPagerModes((PagerMode)Enum.Parse(typeof(PagerMode), value.ToString()));
        }
    }

    /// <summary>
    /// Drop-down editor for PagedControlID. It lists the IDs of IRadPageableItemContainer controls
    /// found in the pager's naming container and in each naming container above it.
    /// </summary>
    public class RadDataPagerPagedControlEditor : System.Drawing.Design.UITypeEditor 
    {
        internal IWindowsFormsEditorService editorService;
        internal IComponent component;
        internal System.Windows.Forms.ComboBox ComboBox1;
        /// <summary>
        /// Yields the control's ID only when the control implements IRadPageableItemContainer and
        /// has a non-empty ID; otherwise it yields null, which the caller skips.
        /// </summary>
        TFunc<Control, object> isValidPageableContainer = delegate(Control control)
        {
            if (control.ID == string.Empty) return null;
            object result = null;
            if (control is IRadPageableItemContainer)
                result = control.ID;
            
            return result;

        };
        public RadDataPagerPagedControlEditor() : base()
        {
        }

        public override UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override bool IsDropDownResizable
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Takes the designer's primary selection as the component being edited.
        /// </summary>
        internal static IComponent GetComponent(IServiceProvider serviceProvider)
        {
            ISelectionService selSvc = 
                (ISelectionService)serviceProvider.GetService(typeof(ISelectionService));

            return (IComponent)selSvc.PrimarySelection;
        }
        
        public override object EditValue(
            System.ComponentModel.ITypeDescriptorContext context,
            IServiceProvider provider, 
            object value)
        {
            // When nothing is selected, falls back to the component of the DesignerActionList that
            // is the context's instance.
            component = GetComponent(provider);
            if (component == null)
                component = ((System.ComponentModel.Design.DesignerActionList)context.Instance).Component;
            editorService = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));

            ComboBox1 = new System.Windows.Forms.ComboBox();
            ComboBox1.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Append;
            ComboBox1.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            // Simple style keeps the list permanently shown inside the drop-down host instead of
            // as a second popup.
            ComboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.Simple;
            ComboBox1.SelectedValueChanged += new EventHandler(ComboBox1_SelectedValueChanged);
            // The list must be filled before the selection is set and before the drop-down opens.
            LocateAllPageableContainers(((RadDataPager)component).NamingContainer);
            ComboBox1.SelectedValue = ((RadDataPager)component).PagedControlID;
            // DropDownControl blocks until the drop-down closes, which the selection handler
            // triggers.
            editorService.DropDownControl(ComboBox1);
            // Returns the incoming value unchanged through the base editor. The new ID is written
            // in the selection handler instead, through the property descriptor, so the designer
            // records the change.
            return base.EditValue(context, provider, value);

        }
        void ComboBox1_SelectedValueChanged(object sender, EventArgs e)
        {
            // Items are the ID strings themselves, so the selected item can be written straight
            // into PagedControlID.
            if (((ComboBox)sender).SelectedItem != null)
                TypeDescriptor.GetProperties(typeof(RadDataPager))["PagedControlID"].
                    SetValue(component, ((ComboBox)sender).SelectedItem);
            if (editorService != null)
            {
                // Closing here ends the DropDownControl call in EditValue once a choice is made.
                editorService.CloseDropDown();
            }
        }
        /// <summary>
        /// Checks only the direct children of each container, not deeper descendants, then climbs
        /// to the next naming container.
        /// </summary>
        void LocateAllPageableContainers(Control container)
        {
            foreach (Control c in container.Controls)
            {
                object containerId = this.isValidPageableContainer.Invoke(c);
                if (containerId != null)
                    ComboBox1.Items.Add(containerId);
            }

            // The climb stops once the container is its own Page, which makes the page the last
            // container searched.
            if (container != container.Page)
                LocateAllPageableContainers(container.NamingContainer);
        }
    }
}
