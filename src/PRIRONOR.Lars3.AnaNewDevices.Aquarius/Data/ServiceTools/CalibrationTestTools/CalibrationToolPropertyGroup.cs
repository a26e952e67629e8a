using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.ServiceTools.CalibrationTestTools
{
    /// <summary>
    /// A group of values of a calibration tool that is stored in one record (e.g. the identity of
    /// a multimeter in MultiMeterRecord). Each value names the record field it belongs to; the
    /// record is built and read by these names.
    /// </summary>
    public abstract class CalibrationToolPropertyGroup : ObservableObject
    {
        private readonly List<IValidatableDataProperty> _properties = new List<IValidatableDataProperty>();
        private List<string> _savedValues = new List<string>();

        /// <summary>
        /// Gets the validatable values of the group, in the order they are shown.
        /// </summary>
        public IReadOnlyList<IValidatableDataProperty> Properties
        {
            get { return _properties; }
        }

        /// <summary>
        /// Gets whether a value of the group is not valid.
        /// </summary>
        public bool HasErrors
        {
            get { return _properties.Any(p => p.HasErrors); }
        }

        /// <summary>
        /// Gets whether a value of the group differs from the value last loaded or saved.
        /// </summary>
        public bool HasUnsavedData
        {
            get { return !_savedValues.SequenceEqual(GetValues()); }
        }

        /// <summary>
        /// Adds a text value stored in the given record field.
        /// </summary>
        protected void AddText(string propertyNameKey, string xmlAttributeName, int maxLength = 40)
        {
            Add(new CalibrationToolSingleStringProperty(new CalibrationToolStringProperty(propertyNameKey, xmlAttributeName, false, string.Empty, maxLength)));
        }

        /// <summary>
        /// Adds a certificate date stored in the given record field; it starts with today.
        /// </summary>
        protected void AddDate(string propertyNameKey, string xmlAttributeName)
        {
            Add(new SingleDateWithNameKeyProperty(new CalibrationToolCertificateDateProperty(propertyNameKey, xmlAttributeName, false, DateTime.Today)));
        }

        private void Add(IValidatableDataProperty property)
        {
            property.PropertyChanged += Property_PropertyChanged;
            _properties.Add(property);
        }

        /// <summary>
        /// Gets the text value stored in the given record field; empty when the group has no such field.
        /// </summary>
        public string GetText(string xmlAttributeName)
        {
            var property = _properties.OfType<CalibrationToolSingleStringProperty>()
                .FirstOrDefault(p => ((CalibrationToolBaseStringProperty)p.Property).XmlAttributeName == xmlAttributeName);
            return property == null ? string.Empty : property.NewValue ?? string.Empty;
        }

        /// <summary>
        /// Sets the text value of the given record field.
        /// </summary>
        public void SetText(string xmlAttributeName, string value)
        {
            var property = _properties.OfType<CalibrationToolSingleStringProperty>()
                .FirstOrDefault(p => ((CalibrationToolBaseStringProperty)p.Property).XmlAttributeName == xmlAttributeName);
            if (property != null)
            {
                property.NewValue = value;
            }
        }

        /// <summary>
        /// Builds a record of the given type from the values of the group.
        /// </summary>
        protected T GetRecord<T>() where T : new()
        {
            var record = new T();
            var type = typeof(T);
            foreach (var property in _properties)
            {
                if (property is CalibrationToolSingleStringProperty text)
                {
                    type.GetProperty(((CalibrationToolBaseStringProperty)text.Property).XmlAttributeName)?.SetValue(record, text.NewValue);
                }
                else if (property is SingleDateWithNameKeyProperty date && date.NewValue.HasValue)
                {
                    type.GetProperty(((CalibrationToolCertificateDateProperty)date.Property).XmlAttributeName)?.SetValue(record, date.NewValue.Value);
                }
            }
            return record;
        }

        /// <summary>
        /// Takes the values of a stored record as the saved values of the group.
        /// </summary>
        public void Load(object record)
        {
            if (record == null)
            {
                return;
            }
            var type = record.GetType();
            foreach (var property in _properties)
            {
                if (property is CalibrationToolSingleStringProperty text)
                {
                    var baseProperty = (CalibrationToolBaseStringProperty)text.Property;
                    var value = type.GetProperty(baseProperty.XmlAttributeName)?.GetValue(record) as string ?? string.Empty;
                    baseProperty.Load(value);
                    text.NewValue = value;
                }
                else if (property is SingleDateWithNameKeyProperty date)
                {
                    var value = type.GetProperty(((CalibrationToolCertificateDateProperty)date.Property).XmlAttributeName)?.GetValue(record);
                    if (value is DateTime dateTime)
                    {
                        date.NewValue = dateTime;
                    }
                }
            }
            MarkSaved();
        }

        /// <summary>
        /// Takes the current values as the saved ones.
        /// </summary>
        public void MarkSaved()
        {
            _savedValues = GetValues();
        }

        private List<string> GetValues()
        {
            return _properties.Select(p => p is SingleStringBaseProperty text ? text.NewValue
                : p is SingleDateBaseProperty date ? (date.NewValue.HasValue ? date.NewValue.Value.ToString("O") : string.Empty)
                : string.Empty).ToList();
        }

        private void Property_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(Properties));
        }
    }
}
