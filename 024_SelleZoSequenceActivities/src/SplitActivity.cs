/*
 * Defines an abstract gateway activity that holds a collection of split conditions and persists
 * itself through a gateway persistence manager. The conditions are stored in the activity's
 * property store under the key "Conditions", and validation and debugging views are attached by
 * attributes.
 */
using System;
using System.Collections.Generic;
using SelleZo.Sequence.ComponentModel;
using System.ComponentModel;
using SelleZo.Sequence.Data;

namespace SelleZo.Sequence.Activities
{
    [Serializable]
    [TypeDescriptionProvider(typeof(ActivityTypeDescriptionProvider<SplitActivity>))]
    [ValidationProvider(typeof(SplitActivityValidationProvider))]
    [DebuggingTypeDescriptionProvider("SelleZo.Sequence.Diagnostics.ComponentModel.SplitActivityDebuggingTypeDescriptionProvider, SelleZo.Sequence.Debugger, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
    public abstract class SplitActivity : GatewayActivity
    {
        [Editor("SelleZo.Sequence.Design.Web.UI.Editors.ActivityDetailsWebUITypeEditor, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(IWebUITypeEditor))]
        [BasicUIBrowsable(true)]
        public SplitActivityConditionCollection Conditions
        {
            get
            {
                return this.GetOrCreate<SplitActivityConditionCollection>("Conditions");
            }
        }

        protected override IEnumerable<IPersistenceManager> GetPersistanceManagers()
        {
            // An iterator body runs only when a caller enumerates it, so the single manager is
            // built at that point, not when the method is called.
            IPersistenceManager pm = new GatewayActivityPersistenceManager(this);

            yield return pm;
        }
    }
}
