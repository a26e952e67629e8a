/*
 * Model-type property backed by the UvVisModelList enum. It offers the EasyUv and EasyVis choices
 * as the selectable list, and stores a picked enum name as the device string looked up in
 * OsmanthusConstants.OsmanthusModelType. Any other text is stored as given. A parsed selection
 * from a string is pushed into NewSelectedValue, which SingleModelTypeProperty exposes to the
 * view.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;

namespace PRIRONOR.Lars3.AnaNewDevices.Osmanthus.Data
{
	public class ModelTypeProperty : EnumBaseProperty
	{
		#region Private properties
		/// <summary>
		/// Builds a new collection on every read, so changes made to a returned list are not kept
		/// and the next read gives the two-entry list again.
		/// </summary>
		private ObservableCollection<Enum> _osmanthusModelList
		{
			get 
			{ 
				return new ObservableCollection<Enum>()
				{
					UvVisModelList.EasyUv,
					UvVisModelList.EasyVis,
				};
			}
		}
		#endregion

		#region Public properties
		public IEnumerable<UvVisModelList> Models
		{
			get
			{
				// Lists every value defined in UvVisModelList, which can be more than the two
				// offered by EnumList.
				return Enum.GetValues(typeof(UvVisModelList)).Cast<UvVisModelList>().ToList();
			}
		}

		public override ObservableCollection<Enum> EnumList
		{
			get
			{
				return _osmanthusModelList;
			}
		}

		public override string NewValue
		{
			get
			{
				return base.NewValue;
			}
			set			
			{
				// Validation runs on the raw input before any mapping, so the rules apply to the
				// enum name rather than to the stored device string.
				CheckValue(value);
				UvVisModelList model;
				// For example, "EasyVis" parses and is replaced by OsmanthusModelType[EasyVis];
				// text that is not an enum name is stored unchanged.
				base.NewValue = Enum.TryParse<UvVisModelList>(value, out model) ? OsmanthusConstants.OsmanthusModelType[model] : value;
			}
		}
		#endregion

		public ModelTypeProperty(string propertyName, UvVisModelList defaultValue,
													string currentValue)
			: base(propertyName, defaultValue, true)
		{
			// Set after the base constructor has run, so the base defaults are in place before the
			// current device value is assigned.
			CurrentValue = currentValue;
		}
		public override void UpdateNewSelectedValue(string stringValue)
		{
			UvVisModelList model;
			// An unparseable string leaves the previous selection in place instead of clearing it.
			if (Enum.TryParse<UvVisModelList>(stringValue, out model))
			{
				NewSelectedValue = model;
			}
		}
	}
}
