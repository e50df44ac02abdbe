/*
 * Tabbed wizard form for editing a RadScheduler at design time, built on WizardTabControl. The
 * constructor stores the scheduler designer and then runs InitializeComponent. That method creates
 * one settings panel per tab page, adds the pages to tabControl, and moves the inherited picture
 * box and Cancel, OK and Apply buttons to suit the 945 by 626 client area. Pages are added in this
 * order: General, Appearance, Advanced Form, Appointment, Context Menus, the seven views from Day
 * through Year, PDF Export Settings, then Localization.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// Wizard form for automatic generation of declarative markup.
    /// </summary>
    public class SchedulerWizardForm : WizardTabControl
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SchedulerWizardForm"/> class.
        /// </summary>
        /// <param name="selectedPage">The selected page.</param>
        /// <param name="designer">The designer.</param>
        public SchedulerWizardForm(string selectedPage, RadSchedulerDesigner designer) : base(selectedPage, designer)
        {
            // Stored before InitializeComponent runs, so RadSchedulerDesigner already returns it
            // while the tab pages are being built.
            designer1 = designer;
            InitializeComponent();
        }

        private readonly RadSchedulerDesigner designer1;
        #endregion Constructors

        #region Public Properties

        /// <summary>
        /// Exposes the designer passed to the constructor, the same object handed to the base
        /// constructor.
        /// </summary>
        public RadSchedulerDesigner RadSchedulerDesigner
        {
            get { return designer1; }
        }

        /// <summary>
        /// Gets the wizard tab form title.
        /// </summary>
        /// <returns>The tab form title.</returns>
        public override string Title
        {
            get
            {
                return "RadScheduler";
            }
            
            
        }

        #endregion Public Properties

        #region Protected Properties

        /// <summary>
        /// Casts the base form's Component; throws InvalidCastException if it is not a
        /// RadScheduler.
        /// </summary>
        protected UI.RadScheduler RadSchedulerComponent
        {
            get { return (UI.RadScheduler)this.Component; }

        }

        #endregion Protected Properties

        #region Protected Methods

        /// <summary>
        /// Determines whether the form should accept changes.
        /// </summary>
        protected override bool ShouldAcceptChanges()
        {
            // Returns true unconditionally, with no check of the tab pages before changes are
            // accepted.
            return true;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Disposes the components container only on an explicit dispose and only if it exists,
            // then lets the base form release its own resources.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion Protected Methods

        #region Private Methods

        #region IC
        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.radTabPage2 = new SelleZo.Rad.Web.Design.RadTabPage();
            this.radSchedulerGeneral1 = new SelleZo.Rad.Web.Design.RadSchedulerGeneral();
            this.radTabPage3 = new SelleZo.Rad.Web.Design.RadTabPage();
            this.localization = new SelleZo.Rad.Web.Design.RadSchedulerLocalization();
            this.radTabPage4 = new SelleZo.Rad.Web.Design.RadTabPage();
            this.radSchedulerAdvancedForm1 = new SelleZo.Rad.Web.Design.RadSchedulerAdvancedForm();
            this.radTabPage5 = new SelleZo.Rad.Web.Design.RadTabPage();
            this.radSchedulerContextMenus1 = new SelleZo.Rad.Web.Design.skin();
            this.radTabPage6 = new SelleZo.Rad.Web.Design.RadTabPage();
            this.radSchedulerDayView1 = new SelleZo.Rad.Web.Design.RadSchedulerDayView();
            this.radTabPage7 = new SelleZo.Rad.Web.Design.RadTabPage();
            this.radSchedulerMonthView1 = new SelleZo.Rad.Web.Design.RadSchedulerMonthView();
            this.radTabPage8 = new SelleZo.Rad.Web.Design.RadTabPage();
            this.radSchedulerMultiDayView1 = new SelleZo.Rad.Web.Design.RadSchedulerMultiDayView();
            this.radTabPage9 = new SelleZo.Rad.Web.Design.RadTabPage();
            this.radSchedulerTimelineView1 = new SelleZo.Rad.Web.Design.RadSchedulerTimelineView();
            this.radTabPage10 = new SelleZo.Rad.Web.Design.RadTabPage();
            this.radSchedulerWeekView1 = new SelleZo.Rad.Web.Design.RadSchedulerWeekView();
            this.radTabPage11 = new SelleZo.Rad.Web.Design.RadTabPage();
            this.radSchedulerAgendaView1 = new SelleZo.Rad.Web.Design.RadSchedulerAgendaView();
            this.radTabPage12 = new SelleZo.Rad.Web.Design.RadTabPage();
            this.radSchedulerExportSettings1 = new SelleZo.Rad.Web.Design.RadSchedulerExportSettings();
            this.radTabPage13 = new SelleZo.Rad.Web.Design.RadTabPage();
            this.radTabPage14 = new SelleZo.Rad.Web.Design.RadTabPage();
            this.radSchedulerAppearance1 = new SelleZo.Rad.Web.Design.RadSchedulerAppearance();
            this.radTabPage15 = new SelleZo.Rad.Web.Design.RadTabPage();
            this.radSchedulerAppoitment1 = new SelleZo.Rad.Web.Design.RadSchedulerAppoitment();
            this.radTabPage16 = new SelleZo.Rad.Web.Design.RadTabPage();
            this.radSchedulerYearView1 = new SelleZo.Rad.Web.Design.RadSchedulerYearView();
            this.tabControl.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.radTabPage2.SuspendLayout();
            this.radTabPage3.SuspendLayout();
            this.radTabPage4.SuspendLayout();
            this.radTabPage5.SuspendLayout();
            this.radTabPage6.SuspendLayout();
            this.radTabPage7.SuspendLayout();
            this.radTabPage8.SuspendLayout();
            this.radTabPage9.SuspendLayout();
            this.radTabPage10.SuspendLayout();
            this.radTabPage11.SuspendLayout();
            this.radTabPage12.SuspendLayout();
            this.radTabPage14.SuspendLayout();
            this.radTabPage15.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl
            // 
            this.tabControl.Controls.Add(this.radTabPage2);
            this.tabControl.Controls.Add(this.radTabPage14);
            this.tabControl.Controls.Add(this.radTabPage4);
            this.tabControl.Controls.Add(this.radTabPage15);
            this.tabControl.Controls.Add(this.radTabPage5);
            this.tabControl.Controls.Add(this.radTabPage6);
            this.tabControl.Controls.Add(this.radTabPage7);
            this.tabControl.Controls.Add(this.radTabPage8);
            this.tabControl.Controls.Add(this.radTabPage9);
            this.tabControl.Controls.Add(this.radTabPage10);
            this.tabControl.Controls.Add(this.radTabPage11);
            this.tabControl.Controls.Add(this.radTabPage16);
            this.tabControl.Controls.Add(this.radTabPage12);
            this.tabControl.Controls.Add(this.radTabPage3);
            this.tabControl.Size = new System.Drawing.Size(930, 509);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Location = new System.Drawing.Point(813, 13);
            // 
            // cancelFormButton
            // 
            this.cancelFormButton.Location = new System.Drawing.Point(837, 581);
            // 
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(748, 581);
            // 
            // applyButton
            // 
            this.applyButton.Location = new System.Drawing.Point(659, 581);
            // 
            // radTabPage2
            // 
            this.radTabPage2.Controls.Add(this.radSchedulerGeneral1);
            this.radTabPage2.Location = new System.Drawing.Point(186, 1);
            this.radTabPage2.Name = "radTabPage2";
            this.radTabPage2.Selected = true;
            this.radTabPage2.Size = new System.Drawing.Size(727, 507);
            this.radTabPage2.TabIndex = 3;
            this.radTabPage2.Text = "General";
            // 
            // radSchedulerGeneral1
            // 
            this.radSchedulerGeneral1.Location = new System.Drawing.Point(0, -1);
            this.radSchedulerGeneral1.Name = "radSchedulerGeneral1";
            this.radSchedulerGeneral1.Size = new System.Drawing.Size(1030, 650);
            this.radSchedulerGeneral1.TabIndex = 0;
            // 
            // radTabPage3
            // 
            this.radTabPage3.Controls.Add(this.localization);
            this.radTabPage3.Location = new System.Drawing.Point(186, 1);
            this.radTabPage3.Name = "radTabPage3";
            this.radTabPage3.Size = new System.Drawing.Size(727, 507);
            this.radTabPage3.TabIndex = 3;
            this.radTabPage3.Text = "Localization";
            // 
            // localization
            // 
            this.localization.Location = new System.Drawing.Point(0, 0);
            this.localization.Name = "localization";
            this.localization.Size = new System.Drawing.Size(521, 328);
            this.localization.TabIndex = 4;
            // 
            // radTabPage4
            // 
            this.radTabPage4.Controls.Add(this.radSchedulerAdvancedForm1);
            this.radTabPage4.Location = new System.Drawing.Point(186, 1);
            this.radTabPage4.Name = "radTabPage4";
            this.radTabPage4.Size = new System.Drawing.Size(727, 507);
            this.radTabPage4.TabIndex = 4;
            this.radTabPage4.Text = "Advanced Form";
            // 
            // radSchedulerAdvancedForm1
            // 
            this.radSchedulerAdvancedForm1.Location = new System.Drawing.Point(3, 0);
            this.radSchedulerAdvancedForm1.Name = "radSchedulerAdvancedForm1";
            this.radSchedulerAdvancedForm1.Size = new System.Drawing.Size(1030, 650);
            this.radSchedulerAdvancedForm1.TabIndex = 0;
            // 
            // radTabPage5
            // 
            this.radTabPage5.Controls.Add(this.radSchedulerContextMenus1);
            this.radTabPage5.Location = new System.Drawing.Point(186, 1);
            this.radTabPage5.Name = "radTabPage5";
            this.radTabPage5.Size = new System.Drawing.Size(727, 507);
            this.radTabPage5.TabIndex = 5;
            this.radTabPage5.Text = "Context Menus";
            // 
            // radSchedulerContextMenus1
            // 
            this.radSchedulerContextMenus1.Location = new System.Drawing.Point(0, 2);
            this.radSchedulerContextMenus1.Name = "radSchedulerContextMenus1";
            this.radSchedulerContextMenus1.Size = new System.Drawing.Size(1030, 508);
            this.radSchedulerContextMenus1.TabIndex = 0;
            // 
            // radTabPage6
            // 
            this.radTabPage6.Controls.Add(this.radSchedulerDayView1);
            this.radTabPage6.Location = new System.Drawing.Point(186, 1);
            this.radTabPage6.Name = "radTabPage6";
            this.radTabPage6.Size = new System.Drawing.Size(727, 507);
            this.radTabPage6.TabIndex = 6;
            this.radTabPage6.Text = "Day View";
            // 
            // radSchedulerDayView1
            // 
            this.radSchedulerDayView1.AutoScroll = true;
            this.radSchedulerDayView1.Location = new System.Drawing.Point(0, -1);
            this.radSchedulerDayView1.Name = "radSchedulerDayView1";
            this.radSchedulerDayView1.Size = new System.Drawing.Size(721, 483);
            this.radSchedulerDayView1.TabIndex = 0;
            // 
            // radTabPage7
            // 
            this.radTabPage7.Controls.Add(this.radSchedulerMonthView1);
            this.radTabPage7.Location = new System.Drawing.Point(186, 1);
            this.radTabPage7.Name = "radTabPage7";
            this.radTabPage7.Size = new System.Drawing.Size(727, 507);
            this.radTabPage7.TabIndex = 7;
            this.radTabPage7.Text = "Month View";
            // 
            // radSchedulerMonthView1
            // 
            this.radSchedulerMonthView1.AutoScroll = true;
            this.radSchedulerMonthView1.Location = new System.Drawing.Point(3, 3);
            this.radSchedulerMonthView1.Name = "radSchedulerMonthView1";
            this.radSchedulerMonthView1.Size = new System.Drawing.Size(721, 489);
            this.radSchedulerMonthView1.TabIndex = 0;
            // 
            // radTabPage8
            // 
            this.radTabPage8.Controls.Add(this.radSchedulerMultiDayView1);
            this.radTabPage8.Location = new System.Drawing.Point(186, 1);
            this.radTabPage8.Name = "radTabPage8";
            this.radTabPage8.Size = new System.Drawing.Size(727, 507);
            this.radTabPage8.TabIndex = 8;
            this.radTabPage8.Text = "Multiday View";
            // 
            // radSchedulerMultiDayView1
            // 
            this.radSchedulerMultiDayView1.AutoScroll = true;
            this.radSchedulerMultiDayView1.Location = new System.Drawing.Point(3, 4);
            this.radSchedulerMultiDayView1.Name = "radSchedulerMultiDayView1";
            this.radSchedulerMultiDayView1.Size = new System.Drawing.Size(1030, 508);
            this.radSchedulerMultiDayView1.TabIndex = 0;
            // 
            // radTabPage9
            // 
            this.radTabPage9.Controls.Add(this.radSchedulerTimelineView1);
            this.radTabPage9.Location = new System.Drawing.Point(186, 1);
            this.radTabPage9.Name = "radTabPage9";
            this.radTabPage9.Size = new System.Drawing.Size(727, 507);
            this.radTabPage9.TabIndex = 9;
            this.radTabPage9.Text = "Timeline View";
            // 
            // radSchedulerTimelineView1
            // 
            this.radSchedulerTimelineView1.AutoScroll = true;
            this.radSchedulerTimelineView1.Location = new System.Drawing.Point(4, 4);
            this.radSchedulerTimelineView1.Name = "radSchedulerTimelineView1";
            this.radSchedulerTimelineView1.Size = new System.Drawing.Size(1030, 508);
            this.radSchedulerTimelineView1.TabIndex = 0;
            // 
            // radTabPage10
            // 
            this.radTabPage10.Controls.Add(this.radSchedulerWeekView1);
            this.radTabPage10.Location = new System.Drawing.Point(186, 1);
            this.radTabPage10.Name = "radTabPage10";
            this.radTabPage10.Size = new System.Drawing.Size(727, 507);
            this.radTabPage10.TabIndex = 10;
            this.radTabPage10.Text = "Week View";
            // 
            // radSchedulerWeekView1
            // 
            this.radSchedulerWeekView1.AutoScroll = true;
            this.radSchedulerWeekView1.Location = new System.Drawing.Point(4, 4);
            this.radSchedulerWeekView1.Name = "radSchedulerWeekView1";
            this.radSchedulerWeekView1.Size = new System.Drawing.Size(723, 487);
            this.radSchedulerWeekView1.TabIndex = 0;
            // 
            // radTabPage11
            // 
            this.radTabPage11.Controls.Add(this.radSchedulerAgendaView1);
            this.radTabPage11.Location = new System.Drawing.Point(186, 1);
            this.radTabPage11.Name = "radTabPage11";
            this.radTabPage11.Size = new System.Drawing.Size(727, 507);
            this.radTabPage11.TabIndex = 10;
            this.radTabPage11.Text = "Agenda View";
            // 
            // radSchedulerAgendaView1
            // 
            this.radSchedulerAgendaView1.AutoScroll = true;
            this.radSchedulerAgendaView1.Location = new System.Drawing.Point(4, 4);
            this.radSchedulerAgendaView1.Name = "radSchedulerAgendaView1";
            this.radSchedulerAgendaView1.Size = new System.Drawing.Size(723, 487);
            this.radSchedulerAgendaView1.TabIndex = 0;
            // 
            // radTabPage12
            // 
            this.radTabPage12.Controls.Add(this.radSchedulerExportSettings1);
            this.radTabPage12.Location = new System.Drawing.Point(186, 1);
            this.radTabPage12.Name = "radTabPage12";
            this.radTabPage12.Selected = true;
            this.radTabPage12.Size = new System.Drawing.Size(727, 507);
            this.radTabPage12.TabIndex = 12;
            this.radTabPage12.Text = "PDF Export Settings";
            // 
            // radSchedulerExportSettings1
            // 
            this.radSchedulerExportSettings1.Location = new System.Drawing.Point(1, 0);
            this.radSchedulerExportSettings1.Name = "radSchedulerExportSettings1";
            this.radSchedulerExportSettings1.Size = new System.Drawing.Size(1030, 508);
            this.radSchedulerExportSettings1.TabIndex = 0;
            // 
            // radTabPage13
            // 
            this.radTabPage13.Location = new System.Drawing.Point(0, 0);
            this.radTabPage13.Name = "radTabPage13";
            this.radTabPage13.Size = new System.Drawing.Size(200, 100);
            this.radTabPage13.TabIndex = 0;
            // 
            // radTabPage14
            // 
            this.radTabPage14.Controls.Add(this.radSchedulerAppearance1);
            this.radTabPage14.Location = new System.Drawing.Point(186, 1);
            this.radTabPage14.Name = "radTabPage14";
            this.radTabPage14.Size = new System.Drawing.Size(727, 507);
            this.radTabPage14.TabIndex = 3;
            this.radTabPage14.Text = "Appearance";
            // 
            // radSchedulerAppearance1
            // 
            this.radSchedulerAppearance1.Location = new System.Drawing.Point(1, 0);
            this.radSchedulerAppearance1.Name = "radSchedulerAppearance1";
            this.radSchedulerAppearance1.Size = new System.Drawing.Size(1030, 508);
            this.radSchedulerAppearance1.TabIndex = 0;
            // 
            // radTabPage15
            // 
            this.radTabPage15.Controls.Add(this.radSchedulerAppoitment1);
            this.radTabPage15.Location = new System.Drawing.Point(186, 1);
            this.radTabPage15.Name = "radTabPage15";
            this.radTabPage15.Size = new System.Drawing.Size(727, 507);
            this.radTabPage15.TabIndex = 3;
            this.radTabPage15.Text = "Appointment";
            // 
            // radSchedulerAppoitment1
            // 
            this.radSchedulerAppoitment1.Location = new System.Drawing.Point(2, 2);
            this.radSchedulerAppoitment1.Name = "radSchedulerAppoitment1";
            this.radSchedulerAppoitment1.Size = new System.Drawing.Size(1026, 503);
            this.radSchedulerAppoitment1.TabIndex = 0;
            // 
            // radTabPage16
            // 
            this.radTabPage16.Controls.Add(this.radSchedulerYearView1);
            this.radTabPage16.Location = new System.Drawing.Point(186, 1);
            this.radTabPage16.Name = "radTabPage15";
            this.radTabPage16.Size = new System.Drawing.Size(727, 507);
            this.radTabPage16.TabIndex = 3;
            this.radTabPage16.Text = "Year View";
            // 
            // radSchedulerYearView1
            // 
            this.radSchedulerYearView1.Location = new System.Drawing.Point(2, 2);
            this.radSchedulerYearView1.Name = "radSchedulerYearView1";
            this.radSchedulerYearView1.Size = new System.Drawing.Size(1026, 503);
            this.radSchedulerYearView1.TabIndex = 0;
            // 
            // SchedulerWizardForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ClientSize = new System.Drawing.Size(945, 626);
            this.Name = "SchedulerWizardForm";
            this.tabControl.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.radTabPage2.ResumeLayout(false);
            this.radTabPage3.ResumeLayout(false);
            this.radTabPage4.ResumeLayout(false);
            this.radTabPage5.ResumeLayout(false);
            this.radTabPage6.ResumeLayout(false);
            this.radTabPage7.ResumeLayout(false);
            this.radTabPage8.ResumeLayout(false);
            this.radTabPage9.ResumeLayout(false);
            this.radTabPage10.ResumeLayout(false);
            this.radTabPage11.ResumeLayout(false);
            this.radTabPage12.ResumeLayout(false);
            this.radTabPage14.ResumeLayout(false);
            this.radTabPage15.ResumeLayout(false);
            this.radTabPage16.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        #endregion


        #endregion Private Methods

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components;
        /// <summary>
        /// Tab pages and the settings panels they host; each page placed in tabControl holds
        /// exactly one panel, added in InitializeComponent.
        /// </summary>
        private RadTabPage radTabPage2;
        private RadTabPage radTabPage3;
        private RadSchedulerLocalization localization;
        private RadSchedulerGeneral radSchedulerGeneral1;
        private RadTabPage radTabPage4;
        private RadSchedulerAdvancedForm radSchedulerAdvancedForm1;
        private RadTabPage radTabPage5;
        private RadTabPage radTabPage6;
        private RadTabPage radTabPage7;
        private RadTabPage radTabPage8;
        private RadTabPage radTabPage9;
        private RadTabPage radTabPage10;
        private RadTabPage radTabPage11;
        private RadTabPage radTabPage16;
        private RadTabPage radTabPage12;
        private RadTabPage radTabPage13;
        private skin radSchedulerContextMenus1;
        private RadSchedulerDayView radSchedulerDayView1;
        private RadSchedulerMonthView radSchedulerMonthView1;
        private RadSchedulerExportSettings radSchedulerExportSettings1;
        private RadTabPage radTabPage14;
        private RadTabPage radTabPage15;
        private RadSchedulerAppoitment radSchedulerAppoitment1;
        private RadSchedulerAppearance radSchedulerAppearance1;
        private RadSchedulerMultiDayView radSchedulerMultiDayView1;
        private RadSchedulerTimelineView radSchedulerTimelineView1;
        private RadSchedulerWeekView radSchedulerWeekView1;
        private RadSchedulerAgendaView radSchedulerAgendaView1;
        private RadSchedulerYearView radSchedulerYearView1;

    }
}
