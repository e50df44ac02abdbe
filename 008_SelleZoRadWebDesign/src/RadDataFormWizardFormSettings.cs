/*
 * Holds wizard options that pages share through the parent form; the layout page reads them to set
 * selection, delete, update, insert and pager settings.
 */
using System;

namespace SelleZo.Rad.Web.Design
{
    class RadDataFormWizardFormSettings
    {
        public Boolean EnableSelection { get; set; }
        public Boolean EnableDeletes { get; set; }
        public Boolean EnableUpdates { get; set; }
        public PagerMode SelectedPagerMode { get; set; }
        public UI.RadDataFormInsertItemPosition InsertPosition { get; set; }
        public bool EnablePaging { get; set; }
    }
}
