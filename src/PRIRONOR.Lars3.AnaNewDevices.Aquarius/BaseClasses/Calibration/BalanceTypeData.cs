/*
 * Holds the balance connection settings edited during calibration: one balance-type enum property
 * plus an Rs232Data block, with changes from both reported through one handler. InitializeData
 * must run first; it creates the balance-type property, wraps it in a validatable property, and
 * subscribes to it and to the RS232 data. GetBalanceTypeRecord then copies the current selection
 * into a BalanceTypeRecord and nests the RS232 settings in its Rs232Record.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.ServiceTools.CalibrationTestTools;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Calibration
{
    public class BalanceTypeData : ObservableObject
    {
        /// <summary>
        /// Null until InitializeData runs, so HasError, HasUnsavedData and GetBalanceTypeRecord
        /// must not be used before it.
        /// </summary>
        private IReadOnlyList<IValidatableDataProperty> _properties;
        public IReadOnlyList<IValidatableDataProperty> Properties => _properties;
        public bool HasError => Properties.Any(x => x.HasErrors);
        public bool HasUnsavedData => Properties.Any(x => x.HasUnsavedData);
        /// <summary>
        /// InitializeData appends to this list, so a second call adds another balance-type entry
        /// and subscribes the handlers again.
        /// </summary>
        private List<IObservableDataProperty> _dataList = new List<IObservableDataProperty>();
        private Rs232Data _rs232Data = new Rs232Data();
        public Rs232Data Rs232Data => _rs232Data;
        private BalanceTypeProperty _balanceTypeProperty;

        /// <summary>
        /// False until InitializeData creates the property; after that, true only while the pending
        /// selection (NewSelectedValue) is eBalanceType_RS232.
        /// </summary>
        public bool ShowRs232Data => _balanceTypeProperty != null && (EBalanceType)_balanceTypeProperty.NewSelectedValue == EBalanceType.eBalanceType_RS232;

        public void InitializeData()
        {
            _balanceTypeProperty = new BalanceTypeProperty("Aquarius:BalanceType", "BalanceType");
            _dataList.Add(_balanceTypeProperty);

            var list = new List<IValidatableDataProperty>();
            foreach (var data in _dataList)
            {
                IValidatableDataProperty validatableDataProperty;
                // BalanceTypeProperty entries get the enum wrapper; any other entry is cast to
                // CalibrationToolBaseStringProperty and gets the string wrapper.
                if (data is BalanceTypeProperty)
                    validatableDataProperty = new SingleEnumDeviceProperty((BalanceTypeProperty)data);
                else
                    validatableDataProperty = new CalibrationToolSingleStringProperty((CalibrationToolBaseStringProperty)data);

                validatableDataProperty.PropertyChanged += Data_PropertyChanged;
                list.Add(validatableDataProperty);
            }
            _properties = list;

            _rs232Data.InitializeData();
            _rs232Data.PropertyChanged += Data_PropertyChanged;
        }
        private void Data_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any change in a wrapped property or in the RS232 data re-evaluates ShowRs232Data,
            // because the balance type may just have changed.
            RaisePropertyChanged(nameof(ShowRs232Data));
            RaisePropertyChanged(nameof(Data_PropertyChanged));
        }

        public BalanceTypeRecord GetBalanceTypeRecord()
        {
            var balanceTypeRecord = new BalanceTypeRecord();
            var type = balanceTypeRecord.GetType();
            foreach (var item in _properties)
            {
                if (item is SingleEnumDeviceProperty singleEnumProperty &&
                    singleEnumProperty.Property.PropertyName == AquariusText.BalanceType)
                {
                    BalanceTypeProperty property = (BalanceTypeProperty)singleEnumProperty.Property;
                    // Reflection writes the enum name into the record property named by
                    // XmlAttributeName. For example, with RS232 selected, BalanceType is set to
                    // "eBalanceType_RS232". If the record has no such property, GetProperty
                    // returns null and nothing is set.
                    type.GetProperty(property.XmlAttributeName)?.SetValue(balanceTypeRecord, property.NewSelectedValue.ToString());
                }
            }

            balanceTypeRecord.Rs232Record = _rs232Data.GetRs232Record();

            return balanceTypeRecord;
        }
    }
}
