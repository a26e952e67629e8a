/*
 * Wraps a ModelTypeProperty for binding. It passes the model list through and exposes the wrapped
 * property's NewSelectedValue by name. Writes raise a change notification.
 */
using System.Collections.Generic;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;

namespace PRIRONOR.Lars3.AnaNewDevices.Osmanthus.Data
{
	public class SingleModelTypeProperty : SingleStringBaseProperty
	{
		public IEnumerable<UvVisModelList> Models
		{
			get
			{
				// The cast relies on Property being the ModelTypeProperty given to the
				// constructor.
				return ((ModelTypeProperty) Property).Models;
			}
		}
		public UvVisModelList NewSelectedValue
		{
			get
			{
				return GetProperty<UvVisModelList>("NewSelectedValue");
			}
			set
			{
				// Notification is raised after the value is stored, so bound views read the new
				// value.
				SetProperty("NewSelectedValue", value);
				RaisePropertyChanged("NewSelectedValue");
			}
		}

		public SingleModelTypeProperty(ModelTypeProperty property)
			: base(property)
		{
			// Registered by name; the string must match the names used in the getter and setter
			// above.
			RegisterProperty<System.Enum>(Property, "NewSelectedValue");
		}
	}
}
