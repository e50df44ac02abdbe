/*
 * A type description provider that keeps a parent provider, by default the one registered for T
 * when this provider is built. It wraps each descriptor the parent returns in
 * ActivityTypeDescriptor<T>. After the base property setup, that descriptor also adds properties
 * whose ComponentType derives from OperationalActivity.
 */
using System;

using System.Collections.Generic;
using System.ComponentModel;

namespace SelleZo.Sequence.Forms.ComponentModel {
	internal class ActivityTypeDescriptionProvider<T> : TypeDescriptionProvider {
		public ActivityTypeDescriptionProvider()
			: base( TypeDescriptor.GetProvider( typeof( T ) ) ) {
		}

		public ActivityTypeDescriptionProvider( TypeDescriptionProvider parent ) : base( parent ) {
		}

		public override ICustomTypeDescriptor GetTypeDescriptor( Type objectType, object instance ) {
			return new ActivityTypeDescriptor<T>( objectType, base.GetTypeDescriptor( objectType, instance ) );
		}
	}

	internal sealed class ActivityTypeDescriptor<T> : SelleZo.Sequence.ComponentModel.OperationalActivityTypeDescriptor {
		private Type objectType;

		public ActivityTypeDescriptor( Type objectType, ICustomTypeDescriptor parent )
			: base( objectType, parent ) {
			this.objectType = objectType;
		}

		protected override void SetProperties( PropertyDescriptorCollection properties, List<PropertyDescriptor> list ) {
			base.SetProperties( properties, list );

			foreach ( PropertyDescriptor prop in properties ) {
				// IsSubclassOf is strict, so properties whose ComponentType is OperationalActivity
				// itself are not added by this loop.
				if ( prop.ComponentType.IsSubclassOf( typeof( SelleZo.Sequence.Activities.OperationalActivity ) ) ) {
					list.Add( prop );
				}
			}
		}
	}
}
