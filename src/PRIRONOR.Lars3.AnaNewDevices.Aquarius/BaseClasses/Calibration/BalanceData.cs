/*
 * Builds the editable fields for a calibration balance and turns what was entered into a
 * BalanceRecord. InitializeData must run first: it creates the raw data properties, wraps each in
 * a validatable property chosen by its type, subscribes to their changes and initializes the
 * nested BalanceTypeData. Until then _properties is null, so HasError, HasUnsavedData,
 * SerialNumber and GetBalanceRecord cannot be used. Any change in a wrapped property or in the
 * type data is re-raised as change notifications on this object. GetBalanceRecord copies each
 * value onto the record property named by its XmlAttributeName, then adds the type record.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.ServiceTools.CalibrationTestTools;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Calibration
{
    /// <summary>
    /// Data of the balance used in calibration.
    /// </summary>
    public class BalanceData : ObservableObject
    {
        private IReadOnlyList<IValidatableDataProperty> _properties;
        /// <summary>
        /// Kept apart from _dataList so ShowBalanceTypeData can read the selected value without
        /// searching the list.
        /// </summary>
        private BalanceConnectedProperty _balanceConnectedProperty;
        /// <summary>
        /// Raw data properties in creation order; this order becomes the order of Properties.
        /// </summary>
        private List<IObservableDataProperty> _dataList = new List<IObservableDataProperty>();
        private BalanceTypeData _balanceTypeData = new BalanceTypeData();

        /// <summary>
        /// Balance properties
        /// </summary>
        public IReadOnlyList<IValidatableDataProperty> Properties => _properties;

        /// <summary>
        /// Indicates if any property has errors
        /// </summary>
        public bool HasError => Properties.Any(x => x.HasErrors);

        /// <summary>
        /// Serial number of the balance
        /// </summary>
        public string SerialNumber => GetSerialNumber();

        /// <summary>
        /// Indicates if any property has unsaved data
        /// </summary>
        public bool HasUnsavedData => Properties.Any(x => x.HasUnsavedData);

        /// <summary>
        /// Balance type data
        /// </summary>
        public BalanceTypeData BalanceTypeData => _balanceTypeData;

        /// <summary>
        /// Balance type data is shown when a balance is connected
        /// </summary>
        public bool ShowBalanceTypeData =>
            _balanceConnectedProperty != null &&
            (BalanceConnected)_balanceConnectedProperty.NewSelectedValue == BalanceConnected.Yes;

        /// <summary>
        /// Creates the balance properties.
        /// </summary>
        public void InitializeData()
        {
            _dataList.Add(new CalibrationToolStringProperty("Aquarius:SerialNumber", "SerialNumber", false, "", 20));
            _dataList.Add(new CalibrationToolStringProperty("Aquarius:BalanceModel", "BalanceModel", false, "", 20));
            _dataList.Add(new CalibrationToolStringProperty("Aquarius:CertificateNumber", "CertificateNumber", false, "", 20));
            // The default issue date is the local time at the moment InitializeData runs.
            _dataList.Add(new CalibrationToolCertificateDateProperty("Aquarius:CertificateIssueDate", "LastCertificationDate", false, DateTime.Now));
            // Starts at Select, so ShowBalanceTypeData stays false until Yes is chosen.
            _balanceConnectedProperty = new BalanceConnectedProperty("Aquarius:BalanceConnected", "BalanceConnected", BalanceConnected.Select);
            _dataList.Add(_balanceConnectedProperty);

            var properties = new List<IValidatableDataProperty>();

            foreach (var dataProperty in _dataList)
            {
                IValidatableDataProperty property;

                // Date and balance-connected properties get their own wrappers; every other
                // property is cast to CalibrationToolBaseStringProperty, so a new non-string
                // property type needs its own branch or the cast throws InvalidCastException.
                if (dataProperty is CalibrationToolCertificateDateProperty dateProperty)
                {
                    property = new SingleDateWithNameKeyProperty(dateProperty);
                }
                else if (dataProperty is BalanceConnectedProperty balanceConnectedProperty)
                {
                    property = new SingleEnumDeviceProperty(balanceConnectedProperty, "", null, 1);
                }
                else
                {
                    property = new CalibrationToolSingleStringProperty((CalibrationToolBaseStringProperty)dataProperty);
                }

                // Lets this class re-raise any field edit, which keeps ShowBalanceTypeData current
                // in bindings.
                property.PropertyChanged += Data_PropertyChanged;
                properties.Add(property);
            }

            _properties = properties;
            _balanceTypeData.InitializeData();
            _balanceTypeData.PropertyChanged += Data_PropertyChanged;
        }

        private void Data_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(ShowBalanceTypeData));
            // Raised under the handler's own name rather than a property name, so subscribers get
            // a single event name for any data change.
            RaisePropertyChanged("Data_PropertyChanged");
        }

        /// <summary>
        /// Creates the balance record from the property values.
        /// </summary>
        /// <returns>Balance record</returns>
        public BalanceRecord GetBalanceRecord()
        {
            var record = new BalanceRecord();
            Type recordType = record.GetType();

            foreach (var property in _properties)
            {
                if (property is CalibrationToolSingleStringProperty stringProperty)
                {
                    var baseStringProperty = (CalibrationToolBaseStringProperty)stringProperty.Property;
                    // Reflection looks the record property up by XmlAttributeName; when no
                    // property has that name, GetProperty returns null and the value is dropped
                    // without error.
                    recordType.GetProperty(baseStringProperty.XmlAttributeName)?.SetValue(record, baseStringProperty.NewValue);
                }
                else
                {
                    if (property is SingleDateWithNameKeyProperty dateProperty)
                    {
                        var certificateDateProperty = (CalibrationToolCertificateDateProperty)dateProperty.Property;
                        recordType.GetProperty(certificateDateProperty.XmlAttributeName)?.SetValue(record, certificateDateProperty.NewValue);
                    }

                    // Besides the type check, the wrapped property name must equal
                    // AquariusText.BalanceConnected before it is written.
                    if (property is SingleEnumDeviceProperty enumProperty &&
                        enumProperty.Property.PropertyName == AquariusText.BalanceConnected)
                    {
                        var balanceConnectedProperty = (BalanceConnectedProperty)enumProperty.Property;
                        // The enum is stored by its name, so BalanceConnected.Yes becomes the
                        // string "Yes".
                        recordType.GetProperty(balanceConnectedProperty.XmlAttributeName)?.SetValue(record, balanceConnectedProperty.NewSelectedValue.ToString());
                    }
                }
            }

            // The nested record comes from the type data's own properties, independent of the loop
            // above.
            record.BalanceTypeRecord = _balanceTypeData.GetBalanceTypeRecord();
            return record;
        }

        private string GetSerialNumber()
        {
            string serialNumber = string.Empty;
            // Matches on PropertyName. When no property matches, the empty string from above is
            // returned.
            var property = Properties.FirstOrDefault(x => x.PropertyName == AquariusText.SerialNumber);

            if (property != null)
            {
                // The cast holds because InitializeData always wraps the serial number in a
                // CalibrationToolSingleStringProperty.
                serialNumber = ((CalibrationToolSingleStringProperty)property).NewValue;
            }

            return serialNumber;
        }
    }
}
