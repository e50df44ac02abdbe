/*
 * Maps the AgendaView settings of the RadScheduler being designed onto this wizard page's text
 * boxes, combo boxes and check boxes, and back again. Initialize copies each setting from the
 * component into its control. Save parses the controls and writes them back, so nothing the user
 * changes reaches the component until Save runs.
 */
using SelleZo.Rad.Web.UI;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Web.UI.WebControls;

namespace SelleZo.Rad.Web.Design
{
    public partial class RadSchedulerAgendaView : WizardPage, IWizardPage
    {
        public RadSchedulerAgendaView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Casts the wizard's Component to RadScheduler; the cast throws InvalidCastException if
        /// the page is attached to a component of another type.
        /// </summary>
        protected RadScheduler RadSchedulerComponent
        {
            get { return (RadScheduler)Component; }
        }
        
        public void Save()
        {
            // Widths go through Unit.Parse, so text it cannot read throws before any later
            // property in this method is written.
            RadSchedulerComponent.AgendaView.DateColumnWidth = Unit.Parse(dateColumnWidth.Text);
            RadSchedulerComponent.AgendaView.TimeColumnWidth = Unit.Parse(timeColumnWidth.Text);
            RadSchedulerComponent.AgendaView.ResourceColumnWidth = Unit.Parse(resourceColumnWidth.Text);
            RadSchedulerComponent.AgendaView.ResourceMarkerType = (ResourceMarkerType)Enum.Parse(typeof(ResourceMarkerType), resourceMarkerType.SelectedItem.ToString());
            // With no selected item, the component keeps its current NumberOfDays.
            if (numberOfDays.SelectedItem != null)
            {
                RadSchedulerComponent.AgendaView.NumberOfDays = int.Parse(numberOfDays.SelectedItem.ToString());
            }
            RadSchedulerComponent.AgendaView.ReadOnly = readOnly.Checked;
            RadSchedulerComponent.AgendaView.ShowDateHeaders = showDateHeaders.Checked;
            RadSchedulerComponent.AgendaView.ShowColumnHeaders = showColumnHeaders.Checked;
            RadSchedulerComponent.AgendaView.ShowResourceHeaders = showResourceHeaders.Checked;
            RadSchedulerComponent.AgendaView.UserSelectable = userSelectable.Checked;                                 
        }
        
        public void Initialize()
        {
           dateColumnWidth.Text = RadSchedulerComponent.AgendaView.DateColumnWidth.ToString();
           timeColumnWidth.Text = RadSchedulerComponent.AgendaView.TimeColumnWidth.ToString();
           resourceColumnWidth.Text = RadSchedulerComponent.AgendaView.ResourceColumnWidth.ToString();
           // Selects the item whose text equals the enum name; a name other than None, Block or
           // Bar gives index -1 and clears the selection.
           resourceMarkerType.SelectedIndex = resourceMarkerType.Items.IndexOf(RadSchedulerComponent.AgendaView.ResourceMarkerType.ToString());
            // The day count is shown only when it is one of the listed values; for 6, the combo
            // keeps whatever it showed before.
            if (numberOfDays.Items.IndexOf(RadSchedulerComponent.AgendaView.NumberOfDays.ToString()) > -1)
            {
                numberOfDays.SelectedIndex = numberOfDays.Items.IndexOf(RadSchedulerComponent.AgendaView.NumberOfDays.ToString());
            }
            readOnly.Checked = RadSchedulerComponent.AgendaView.ReadOnly;
            showDateHeaders.Checked = RadSchedulerComponent.AgendaView.ShowDateHeaders;
            showColumnHeaders.Checked = RadSchedulerComponent.AgendaView.ShowColumnHeaders;            
            showResourceHeaders.Checked = RadSchedulerComponent.AgendaView.ShowResourceHeaders;
            userSelectable.Checked = RadSchedulerComponent.AgendaView.UserSelectable;
        }
    }
}
