/*
 * Records what a designer action changed in a form document while the action runs. It listens to
 * the document change service from construction until Dispose. Populate then writes removed ids,
 * modified element fragments and added fragments into a FormDocumentDesignerActionResponse. Added
 * and moved elements are kept as fragment sets with a reference control, region and element. They
 * are ordered so a fragment comes before any earlier one that refers to one of its elements.
 * Dispose must be called to unhook the handlers from the service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.ComponentModel.Design;
using SelleZo.Sequence.Forms.Design.Utility;
using System.Collections.ObjectModel;
using System.Collections;

namespace SelleZo.Sequence.Forms.Design.Web
{
	internal class FormDocumentDesignerActionScope : IDisposable
	{
		/// <summary>
		/// Keys used to pass an element's id from the "before" event to the "after" event through
		/// the event args' State.
		/// </summary>
		private const string REMOVING_ELEMENT_ID = "OnElementRemoving";
		private const string MOVING_ELEMENT_ID = "OnElementMoving";

		private IFormDocumentChangeService changeService;
		private List<IFormElement> changedElements;
		private List<FormDocumentFragmentSet> addedElements;
		private List<string> changedElementIds;
		private List<string> removedElementIds;
		private List<string> addedElementIds;

		/// <summary>
		/// If the session offers no change service, no events are hooked and Populate writes only
		/// empty results.
		/// </summary>
		internal FormDocumentDesignerActionScope(FormDesignSession session)
		{
			changedElementIds = new List<string>();
			removedElementIds = new List<string>();
			addedElementIds = new List<string>();

			changedElements = new List<IFormElement>();
			addedElements = new List<FormDocumentFragmentSet>();

			changeService = session.GetService<IFormDocumentChangeService>();
			RegisterEvents();
		}

		/// <summary>
		/// Where a group of added elements goes: the control and region holding the document, an
		/// element the group sits relative to, and the location relative to it.
		/// </summary>
		private class FormDocumentFragmentSet
		{
			private string referenceControlId;
			private int referenceRegionIndex;
			private string referenceElementId;
			private FormElementLocation location;
			private ICollection<IFormElement> elements;

			public FormDocumentFragmentSet(
				string referenceControlId,
				int referenceRegionIndex,
				string referenceElementId,
				FormElementLocation location,
				ICollection<IFormElement> elements)
			{
				this.referenceControlId = referenceControlId;
				this.referenceRegionIndex = referenceRegionIndex;
				this.referenceElementId = referenceElementId;
				this.location = location;
				this.elements = elements;
			}

			internal string ReferenceControlId
			{
				get { return referenceControlId; }
			}

			internal int ReferenceRegionIndex
			{
				get { return referenceRegionIndex; }
			}

			internal string ReferenceElementId
			{
				get { return referenceElementId; }
			}

			internal FormElementLocation Location
			{
				get { return location; }
			}

			internal ICollection<IFormElement> Elements
			{
				get { return elements; }
			}
		}

		/// <summary>
		/// Each read wraps the live list, so later events show through an earlier wrapper.
		/// </summary>
		internal ReadOnlyCollection<string> ChangedElementIds
		{
			get { return new ReadOnlyCollection<string>(changedElementIds); }
		}

		internal ReadOnlyCollection<string> RemovedElementIds
		{
			get { return new ReadOnlyCollection<string>(removedElementIds); }
		}

		internal ReadOnlyCollection<string> AddedElementIds
		{
			get { return new ReadOnlyCollection<string>(addedElementIds); }
		}

		/// <summary>
		/// Removed ids go first, then modified fragments, then added fragments in their stored
		/// order.
		/// </summary>
		internal void Populate(FormDocumentDesignerActionResponse response)
		{
			response.RemovedElements.AddRange(removedElementIds);

			// An index loop is used because changedElements[i] belongs to changedElementIds[i].
			// OnElementChanged always adds to both lists together.
			for (int i = 0; i < changedElementIds.Count; i++)
			{
				var changedElementId = changedElementIds[i];
				// Elements that were also added or removed are skipped. Their full content already
				// travels with the added fragment, or they no longer exist.
				if (!addedElementIds.Contains(changedElementId)
					&& !removedElementIds.Contains(changedElementId))
				{
					var changedElement = changedElements[i];
					var fragment = new ClientFormElementFragment();
					fragment.ElementId = changedElementId;
					// The fragment holds the element's current content, taken from its document
					// when Populate runs, not when the change happened.
					fragment.Elements.Initialize(changedElement.Document.GetElementContent(changedElement));
					response.ModifiedElements.Add(fragment);
				}
			}

			foreach (var addedElement in addedElements)
			{
				var fragment = new ClientFormDocumentFragment();
				fragment.ReferenceControlId = addedElement.ReferenceControlId;
				fragment.ReferenceRegionIndex = addedElement.ReferenceRegionIndex;
				fragment.ReferenceElementId = addedElement.ReferenceElementId;
				fragment.Location = (ClientFormElementLocation)addedElement.Location;
				// true marks these as new elements, so their action lists are scanned for
				// auto-show.
				fragment.Elements.Initialize(addedElement.Elements, true);

				response.AddedElements.Add(fragment);
			}
		}

		private void RegisterEvents()
		{
			if (changeService != null)
			{
				changeService.ElementChanged += OnElementChanged;
				changeService.ElementAdded += OnElementAdded;
				changeService.ElementRemoving += OnElementRemoving;
				changeService.ElementRemoved += OnElementRemoved;
				changeService.ElementMoving += OnElementMoving;
				changeService.ElementMoved += OnElementMoved;
			}
		}

		private void UnregisterEvents()
		{
			if (changeService != null)
			{
				changeService.ElementChanged -= OnElementChanged;
				changeService.ElementAdded -= OnElementAdded;
				changeService.ElementRemoving -= OnElementRemoving;
				changeService.ElementRemoved -= OnElementRemoved;
				changeService.ElementMoving -= OnElementMoving;
				changeService.ElementMoved -= OnElementMoved;
			}
		}

		/// <summary>
		/// Each element is recorded once. Elements already recorded as added are skipped, because
		/// the added fragment carries their content.
		/// </summary>
		private void OnElementChanged(object sender, FormElementChangedEventArgs e)
		{
			var key = e.Element.DesignerId;
			if (!this.changedElementIds.Contains(key)
				&& !this.addedElementIds.Contains(key))
			{
				this.changedElementIds.Add(key);
				this.changedElements.Add(e.Element);
			}
		}

		private void OnElementAdded(object sender, FormDocumentFragmentEventArgs e)
		{
			ProcessAddedElements(e);
		}

		/// <summary>
		/// The id is saved in State here and read back in OnElementRemoved. A removal whose
		/// Removing event stored nothing is not recorded.
		/// </summary>
		private void OnElementRemoving(object sender, FormElementEventArgs e)
		{
			e.State[REMOVING_ELEMENT_ID] = e.Element.DesignerId;
		}

		private void OnElementRemoved(object sender, FormElementEventArgs e)
		{
			var elementId = e.State[REMOVING_ELEMENT_ID] as string;
			if (elementId != null)
			{
				removedElementIds.Add(elementId);
			}
		}

		private void OnElementMoving(object sender, FormDocumentFragmentEventArgs e)
		{
			e.State[MOVING_ELEMENT_ID] = e.Element.DesignerId;
		}

		/// <summary>
		/// A move is sent as a remove plus an add. The id goes to the removed list, leaves the
		/// added list, and the new position is recorded as a fresh fragment.
		/// </summary>
		private void OnElementMoved(object sender, FormDocumentFragmentEventArgs e)
		{
			var elementId = e.State[MOVING_ELEMENT_ID] as string;
			if (elementId != null)
			{
				removedElementIds.Add(elementId);
				addedElementIds.Remove(elementId);

				ProcessAddedElements(e);
			}
		}

		/// <summary>
		/// Defaults are an empty string for the control and element ids and -1 for the region
		/// index. These apply when the document is not inside a designer region or there is no
		/// reference element.
		/// </summary>
		private void ProcessAddedElements(FormDocumentFragmentEventArgs e)
		{
			var referenceControlId = string.Empty;
			var referenceRegionIndex = -1;
			var referenceElementId = string.Empty;

			var adapter = e.Document.ParentRegion as DesignerRegionAdapter;
			if (adapter != null)
			{
				referenceRegionIndex = adapter.RegionIndex;
				referenceControlId = adapter.ParentDesignerAdapter.Id;
			}

			if (e.ReferenceElement != null)
			{
				referenceElementId = e.ReferenceElement.DesignerId;
			}

			var fragmentSet = new FormDocumentFragmentSet(
				referenceControlId,
				referenceRegionIndex,
				referenceElementId,
				e.Location,
				e.Elements
				);

			// Finds the first stored fragment whose reference element is among the new elements.
			// For example, if fragment A refers to X and a later event adds X, the new fragment is
			// inserted at A's index.
			int i;
			for (i = 0; i < addedElements.Count; i++)
			{
				if (e.Elements.Any(elem => elem.DesignerId == addedElements[i].ReferenceElementId))
				{
					break;
				}
			}

			// If a previously added fragment refers to one of the new elements, the new
			// fragment is inserted before it, so that the referenced element exists first.
			if (i < addedElements.Count)
			{
				addedElements.Insert(i, fragmentSet);
			}
			else
			{
				addedElements.Add(fragmentSet);
			}

			// Only elements with a designer count as added, so text and other designer-less
			// elements can still be reported through OnElementChanged.
			foreach (var element in e.Elements)
			{
				if (element.Designer != null)
				{
					addedElementIds.Add(element.DesignerId);
				}
			}
		}

		void IDisposable.Dispose()
		{
			UnregisterEvents();
		}
	}
}
