/*
 * Defines an internal activity that cannot be changed or run: any property change and any
 * execution attempt throw the exception built by ThrowUtil.NotSupportedException. It is kept out
 * of the toolbox.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Xml.Serialization;

using SelleZo.Sequence;
using SelleZo.Sequence.Descriptors;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Serialization;
using SelleZo.Sequence.Utility;
using SelleZo.Utility;

using SelleZo.Sequence.Execution;
using SelleZo.Sequence.AdministrationManagement;
using SelleZo.Sequence.DesignTime;
using SelleZo.Sequence.ComponentModel.EventDescriptors;
using System.Xml.Schema;

namespace SelleZo.Sequence.Activities
{
    [Serializable]
    [ActivityMetadata("{00000000-0000-0000-0000-000000000001}", "")]
    [ActivityImage("ExternalServiceConsumer.bmp")]
    [ToolboxItem(false)]
    internal sealed class MissingTypeActivity : Activity
    {
        public MissingTypeActivity()
            : base()
        {

        }

        /// <summary>
        /// No setter exists; this reads back as a Guid whatever value is held under the "Id"
        /// property.
        /// </summary>
        public Guid TypeId 
        {
            get { return Get<Guid>("Id"); }
        }

        protected override void OnPropertyChanging(string propertyName)
        {
            throw ThrowUtil.NotSupportedException();
        }

        protected override void OnExecuting(ActivityExecutingEventArgs e)
        {
            throw ThrowUtil.NotSupportedException();
        }
    }
}
