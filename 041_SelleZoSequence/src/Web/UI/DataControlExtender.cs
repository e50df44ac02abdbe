using System;
using System.ComponentModel;
using System.Web.UI;
using SelleZo.Sequence.Utility;
using AttributeCollection = System.Web.UI.AttributeCollection;

namespace SelleZo.Sequence.Web.UI
{
	/// <summary>
	/// Represents a component that extends different server controls.
	/// </summary>
	[NonVisualControl]
	[ParseChildren(true)]
	[Bindable(false)]
	[Designer("SelleZo.Sequence.Web.UI.Design.DataControlExtenderDesigner, SelleZo.Sequence.Extensions.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
	public abstract class DataControlExtender : Control, IDataControlExtender, IAttributeAccessor
	{
		private IStateManager attributeStorage;
		private string targetControlID;
		private AttributeCollection attributes;

		/// <summary>
		/// Gets or sets the <see cref="Control"/> ID corresponding to the Web server control associated with the current <see cref="DataControlExtender"/> instance.
		/// </summary>
		/// <returns>The identifier of the bound Web server control.</returns>
		[DefaultValue("")]
		[Category("Behavior")]
		[IDReferenceProperty]
		public virtual string TargetControlID
		{
			// Unset reads as empty, so the getter never returns null.
			get { return targetControlID ?? string.Empty; }
			set { this.targetControlID = value; }
		}

		/// <summary>
		/// Gets or sets a value that indicates whether the <see cref="DataControlExtender"/> instance is visible.
		/// </summary>
		/// <returns>A void value (Nothing in Visual Basic).</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override bool Visible
		{
			get { return base.Visible; }
			// Setting is ignored, so the extender's visibility cannot be changed.
			set { }
		}

		/// <summary>
		/// Gets the collection of arbitrary attributes (for rendering only) that do not correspond to properties on the <see cref="DataControlExtender"/>.
		/// </summary>
		/// <returns>An <see cref="AttributeCollection"/> that contains a collection of arbitrary attributes that do not correspond to properties on the server control.</returns>
		/// <exception cref="ArgumentException">A key specified for the attribute was null or has a length of zero.</exception>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public AttributeCollection Attributes
		{
			get
			{
				if (attributes == null)
				{
					if (attributeStorage == null)
					{
						// The attribute bag is created on first use and begins tracking if view
						// state is already tracked, so attributes set after that point are saved.
						attributeStorage = new StateBag(true);
						if (IsTrackingViewState)
						{
							attributeStorage.TrackViewState();
						}
					}

					attributes = new AttributeCollection((StateBag)attributeStorage);
				}

				return attributes;
			}
		}

		/// <summary>
		/// Gets the target control.
		/// </summary>
		protected virtual Control TargetControl
		{
			get
			{
				// The raw field is checked, so an ID that was never set and an empty one both
				// throw.
				if (string.IsNullOrEmpty(this.targetControlID))
				{
					throw ThrowUtilEx.WebDataControlExtenderTargetControlIDCanNotBeEmpty(this.ID);
				}

				// The ID is resolved from this extender's naming container, so the target must
				// share it.
				Control targetControl = FindControl(TargetControlID);
				if (targetControl == null)
				{
					throw ThrowUtilEx.WebDataControlExtenderTargetControlNotFound(this.ID, this.targetControlID);
				}

				return targetControl;
			}
		}

		/// <summary>
		/// This member overrides <see cref="Control.CreateControlCollection"/> to return an <see cref="EmptyControlCollection"/> object, which specifies that 
		/// the <see cref="DataControlExtender"/> control cannot have child controls.
		/// </summary>
		/// <returns>An empty control collection.</returns>
		protected override ControlCollection CreateControlCollection()
		{
			return new EmptyControlCollection(this);
		}

		/// <summary>
		/// Adds a parsed child object to the <see cref="DataControlExtender"/> object.
		/// </summary>
		/// <param name="obj">An <see cref="Object"/> that represents the child object to add to the <see cref="DataControlExtender"/> object.</param>
		protected override void AddParsedSubObject(object obj)
		{
			LiteralControl lc = obj as LiteralControl;
			// Only whitespace literals between the tags are accepted and dropped; any other
			// content throws.
			if (lc == null || lc.Text.Trim().Length > 0)
			{
				throw ThrowUtilEx.WebDataControlExtenderDoesNotAllowChildControls(this.GetType());
			}
		}

		/// <summary>
		/// Restores view-state information from a previous request that was saved with the <see cref="DataControlExtender.SaveViewState"/> method.
		/// </summary>
		/// <param name="savedState">An <see cref="Object"/> that represents the control state to be restored.</param>
		protected override void LoadViewState(object savedState)
		{
			if (savedState != null)
			{
				// The state is the Pair from SaveViewState: First holds the base state, Second the
				// attribute bag state.
				Pair pair = (Pair)savedState;
				base.LoadViewState(pair.First);
				if (pair.Second != null)
				{
					if (attributeStorage == null)
					{
						attributeStorage = new StateBag(true);
						if (IsTrackingViewState)
						{
							attributeStorage.TrackViewState();
						}
					}
					attributeStorage.LoadViewState(pair.Second);
				}
			}
		}

		/// <summary>
		/// Saves any server control view-state changes that have occurred since the time the page was posted back to the server.
		/// </summary>
		/// <returns>An <see cref="Object"/> that contains the view state of the <see cref="DataControlExtender"/> control, which consists of attributes for the root component and any modifications to the root component.</returns>
		protected override object SaveViewState()
		{
			object state = null;
			object ownState = base.SaveViewState();
			object attributeState = null;

			if (attributeStorage != null)
			{
				attributeState = attributeStorage.SaveViewState();
			}

			if (ownState != null || attributeState != null)
			{
				// Null is saved when neither part changed, so nothing extra goes into view state.
				state = new Pair(ownState, attributeState);
			}

			return state;
		}

		#region IAttributeAccessor Members

		/// <summary>
		/// Gets the value of the specified attribute from the <see cref="DataControlExtender"/> object.
		/// </summary>
		/// <param name="key">The name of the attribute to get.</param>
		/// <returns>A <see cref="String"/> that contains the value of the specified attribute.</returns>
		string IAttributeAccessor.GetAttribute(string key)
		{
			// Reading does not create the attribute bag; with no attributes set the result is
			// null.
			if (attributeStorage == null)
			{
				return null;
			}
			return Attributes[key];
		}

		/// <summary>
		/// Sets the specified attribute to a specified value and adds the attribute to the <see cref="DataControlExtender"/> control if it does not exist.
		/// </summary>
		/// <param name="key">The name of the attribute to set.</param>
		/// <param name="value">The value of the attribute to set.</param>
		void IAttributeAccessor.SetAttribute(string key, string value)
		{
			Attributes[key] = value;
		}

		#endregion
	}
}
