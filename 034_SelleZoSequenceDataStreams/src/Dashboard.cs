/*
 * A persisted dashboard of a data stream. Name, description, filter visibility, tiles and filters
 * are held in the element's stored values, while Content is a plain auto-property outside that
 * store. Init gives any dashboard without an Id a new Guid, which DashboardCollection then matches
 * on. Runtime and designer bindings and a web designer are named through attributes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using SelleZo.Sequence.Activities.Design;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.DataStreams.Runtime;
using SelleZo.Sequence.Internal;
using SelleZo.Sequence.Processes;
using SelleZo.Sequence.WorkflowExtensions;

namespace SelleZo.Sequence.DataStreams
{
	[Serializable]
	[DataContract]
	[ComponentController(typeof(DashboardBinding), typeof(IDashboardBinding))]
	[ComponentController("SelleZo.Sequence.DataStreams.Design.Runtime.DesigntimeDashboardBinding, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", "SelleZo.Sequence.DataStreams.Design.Runtime.IDesigntimeDashboardBinding, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
	[Designer("SelleZo.Sequence.DataStreams.Design.Web.DashboardWebDesigner, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(IWebDesigner))]
	public class Dashboard : DataStreamElement, IPersistedWorkflowElement
	{
		/// <summary>
		/// Read-only; in this class the only writer is Init.
		/// </summary>
		[DataMember]
		public Guid Id
        {
			get
			{
                return Get<Guid>("Id");
			}
        }

		[DataMember]
		public string Name
		{
			get { return Get<string>("Name"); }
			set { Set<string>("Name", value); }
		}
		
		[DataMember]
		public string Description
		{
			get { return Get<string>("Description"); }
			set { Set<string>("Description", value); }
		}

		[DataMember]
		public string DashboardFiltersVisibility
		{
			// Reads "Collapsed" when it was never set.
			get { return Get("DashboardFiltersVisibility", "Collapsed"); }
			set { Set("DashboardFiltersVisibility", value); }
		}

		[DataMember]
		public TileCollection Tiles
		{
			// Created on first read, so callers never get null.
			get { return GetOrCreate<TileCollection>("Tiles"); }
		}

		[DataMember]
		public IEnumerable<DashboardFilter> Filters
		{
			get { return GetOrCreate<IEnumerable<DashboardFilter>>("Filters"); }
		}
				
		/// <summary>
		/// Unlike the other properties, this one is not stored through Get/Set.
		/// </summary>
		[DataMember]
		public string Content { get; set; }

		protected override void Init()
		{
			base.Init();

			// A non-empty Id is kept as it is.
			if (this.Id == Guid.Empty)
			{
				Set("Id", Guid.NewGuid());
			}
		}
	}
}
