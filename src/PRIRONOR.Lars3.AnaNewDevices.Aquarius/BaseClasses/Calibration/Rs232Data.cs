/*
 * Defines the RS-232 serial settings as selectable enum properties, collects them in Rs232Data,
 * and holds a balance service tool that forwards change notifications. Each enum property class
 * offers a fixed list of choices through EnumList, parses text into its NewSelectedValue and
 * carries an XmlAttributeName. Rs232Data.InitializeData must run first: it builds the five RS-232
 * properties, wraps each in a validatable property and subscribes to the wrappers, whose changes
 * it re-raises as one generic notification. GetRs232Record then copies the current selections into
 * an Rs232Record, using each XmlAttributeName as the name of the record property to set by
 * reflection.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.DeviceProperties;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.ServiceTools.CalibrationTestTools;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Calibration
{
    public class FlowControlProperty : DeviceEnumBaseProperty
    {
        #region Properties

        /// <summary>
        /// Builds a new collection on every read, so changes made to the list returned by EnumList
        /// are lost on the next access.
        /// </summary>
        private ObservableCollection<Enum> _compatibilityList
        {
            get
            {
                return new ObservableCollection<Enum>()
                {
                    EFlowControl.None,
                    EFlowControl.RtsCts,
                    EFlowControl.XonXoff,
                };
            }
        }

        public override ObservableCollection<Enum> EnumList => _compatibilityList;

        /// <summary>
        /// Name of the Rs232Record property that GetRs232Record fills from this selection by
        /// reflection.
        /// </summary>
        public string XmlAttributeName { get; }

        #endregion

        #region Members

        /// <summary>
        /// Sets the new selection for the property based on the passed in name.
        /// </summary>
        public override void UpdateNewSelectedValue(string stringValue)
        {
            // This Enum.TryParse overload is case-sensitive and also accepts numeric text, such as
            // "1", which maps to the member with that underlying value or to an unnamed value if
            // none has it; when parsing fails, NewSelectedValue keeps its previous value and no
            // error is raised.
            if (Enum.TryParse(stringValue, out EFlowControl newSelection))
            {
                NewSelectedValue = newSelection;
            }
        }

        #endregion

        #region Constructors
        public FlowControlProperty(string propertyNameKey, string xmlAttributeName, EFlowControl defaultSelectedValue = EFlowControl.None)
                    : base(propertyNameKey, defaultSelectedValue)
        {
            XmlAttributeName = xmlAttributeName;
        }
        #endregion
    }

    public class ParityProperty : DeviceEnumBaseProperty
    {
        #region Properties

        private ObservableCollection<Enum> _compatibilityList
        {
            get
            {
                // Only these three members are offered as parity choices, in this order.
                return new ObservableCollection<Enum>()
                {
                    EParity.eParity_None,
                    EParity.eParity_Odd,
                    EParity.eParity_Even,
                };
            }
        }

        public override ObservableCollection<Enum> EnumList => _compatibilityList;

        public string XmlAttributeName { get; }

        #endregion

        #region Members

        /// <summary>
        /// Sets the new selection for the property based on the passed in name.
        /// </summary>
        public override void UpdateNewSelectedValue(string stringValue)
        {
            // The text must match a member name exactly, such as "eParity_Odd"; otherwise the
            // current selection is left unchanged.
            if (Enum.TryParse(stringValue, out EParity newSelection))
            {
                NewSelectedValue = newSelection;
            }
        }

        #endregion

        #region Constructors
        public ParityProperty(string propertyNameKey, string xmlAttributeName, EParity defaultSelectedValue = EParity.eParity_None)
                    : base(propertyNameKey, defaultSelectedValue)
        {
            XmlAttributeName = xmlAttributeName;
        }
        #endregion
    }

    /// <summary>
    /// Holds the RS-232 settings as validatable wrappers and reports whether any of them has errors
    /// or unsaved edits.
    /// </summary>
    public class Rs232Data : ObservableObject
    {

        #region Members

        /// <summary>
        /// Raw properties before wrapping; InitializeData only appends to this list, so calling it
        /// twice leaves ten entries and builds ten wrappers.
        /// </summary>
        private List<IObservableDataProperty> _dataList = new List<IObservableDataProperty>();
        /// <summary>
        /// Null until InitializeData runs; before then Properties returns null, HasError and
        /// HasUnsavedData throw ArgumentNullException from Any, and GetRs232Record throws
        /// NullReferenceException.
        /// </summary>
        private IReadOnlyList<IValidatableDataProperty> _properties;

        #endregion // Members

        #region Accessors

        public IReadOnlyList<IValidatableDataProperty> Properties => _properties;

        /// <summary>
        /// Have any of the properties failed to validate
        /// </summary>
        public bool HasError => Properties.Any(x => x.HasErrors);

        /// <summary>
        /// Have any of the properties been changed and not saved.
        /// </summary>
        public bool HasUnsavedData => Properties.Any(x => x.HasUnsavedData);

        #endregion // Accessors

        #region Methods

        public void InitializeData()
        {
            // The second argument must equal a property name on Rs232Record; Parity, StopBits and
            // FlowControl start at their constructor defaults of eParity_None, eStopBits1 and
            // None.
            _dataList.Add(new BaudRateProperty("Aquarius:BaudRate", "BaudRate"));
            _dataList.Add(new DataBitsProperty("Aquarius:DataBits", "DataBits"));
            _dataList.Add(new StopBitsProperty("Aquarius:StopBits", "StopBits"));
            _dataList.Add(new ParityProperty("Aquarius:Parity", "Parity"));
            _dataList.Add(new FlowControlProperty("Aquarius:FlowControl", "FlowControl"));

            var list = new List<IValidatableDataProperty>();
            foreach (var prop in _dataList)
            {
                IValidatableDataProperty newProp;
                // Each of the five known types gets the same SingleEnumDeviceProperty wrapper with
                // identical extra arguments; the branches differ only in the pattern variable.
                if (prop is BaudRateProperty rs232BaudRate)
                {
                    newProp = new SingleEnumDeviceProperty(rs232BaudRate, "", null, 1);
                }
                else if (prop is DataBitsProperty rs232DataBits)
                {
                    newProp = new SingleEnumDeviceProperty(rs232DataBits, "", null, 1);
                }
                else if (prop is StopBitsProperty rs232StopBits)
                {
                    newProp = new SingleEnumDeviceProperty(rs232StopBits, "", null, 1);
                }
                else if (prop is ParityProperty rs232Parity)
                {
                    newProp = new SingleEnumDeviceProperty(rs232Parity, "", null, 1);
                }
                else if (prop is FlowControlProperty rs232FlowControl)
                {
                    newProp = new SingleEnumDeviceProperty(rs232FlowControl, "", null, 1);
                }
                else
                {
                    // Reached only for an item that is none of the five types above; the cast
                    // throws InvalidCastException unless the item is a
                    // CalibrationToolBaseStringProperty.
                    newProp = new CalibrationToolSingleStringProperty((CalibrationToolBaseStringProperty)prop);
                }

                // Every wrapper shares this one handler, so a subscriber to this class cannot tell
                // from the event which setting changed.
                newProp.PropertyChanged += Data_PropertyChanged;
                list.Add(newProp);
            }

            // Assigned only after the loop finishes, so an exception inside the loop leaves the
            // previous value of _properties in place.
            _properties = list;
        }

        /// <summary>
        /// Waits for the data store to send notification that the property has been changed. It will then call this classes
        /// PropertyChanged event so that the owner of this class will know it needs to update anything monitoring this data.
        /// </summary>
        private void Data_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The property name carried in e is dropped; subscribers always receive
            // "Data_PropertyChanged" and must re-read whatever they display.
            RaisePropertyChanged("Data_PropertyChanged");
        }

        public Rs232Record GetRs232Record()
        {
            var rs232Record = new Rs232Record();

            // The lookup below uses XmlAttributeName, so if no Rs232Record property has that name,
            // GetProperty returns null and the ?. skips SetValue, leaving that field at its
            // default without any error.
            var type = rs232Record.GetType();
            foreach (var prop in _properties)
            {
                // Wrappers of other kinds are skipped, as is any wrapper whose PropertyName
                // matches none of the AquariusText strings.
                if (prop is SingleEnumDeviceProperty singleProp)
                {
                    if (singleProp.Property.PropertyName == AquariusText.BaudRate)
                    {
                        var data = (BaudRateProperty)singleProp.Property;
                        // Stores the selection's ToString() text, so the target record property
                        // must accept a string.
                        type.GetProperty(data.XmlAttributeName)?.SetValue(rs232Record, data.NewSelectedValue.ToString());
                    }
                    else if (singleProp.Property.PropertyName == AquariusText.DataBits)
                    {
                        var data = (DataBitsProperty)singleProp.Property;
                        type.GetProperty(data.XmlAttributeName)?.SetValue(rs232Record, data.NewSelectedValue.ToString());
                    }
                    else if (singleProp.Property.PropertyName == AquariusText.StopBits)
                    {
                        var data = (StopBitsProperty)singleProp.Property;
                        type.GetProperty(data.XmlAttributeName)?.SetValue(rs232Record, data.NewSelectedValue.ToString());
                    }
                    else if (singleProp.Property.PropertyName == AquariusText.Parity)
                    {
                        var data = (ParityProperty)singleProp.Property;
                        // The enum is written as its member name; for example a parity of
                        // EParity.eParity_Odd becomes the string "eParity_Odd".
                        type.GetProperty(data.XmlAttributeName)?.SetValue(rs232Record, data.NewSelectedValue.ToString());
                    }
                    else if (singleProp.Property.PropertyName == AquariusText.FlowControl)
                    {
                        var data = (FlowControlProperty)singleProp.Property;
                        // Flow control passes NewValue as it is rather than
                        // NewSelectedValue.ToString(); SetValue throws ArgumentException if its
                        // runtime type does not fit the target property.
                        type.GetProperty(data.XmlAttributeName)?.SetValue(rs232Record, data.NewValue);
                    }
                }
            }

            return rs232Record;
        }

        #endregion
    }

    public class StopBitsProperty : DeviceEnumBaseProperty
    {
        #region Properties

        private ObservableCollection<Enum> _compatibilityList
        {
            get
            {
                // Offers only these two members, with eStopBits1 as the constructor default.
                return new ObservableCollection<Enum>()
                {
                    EStopBits.eStopBits1,
                    EStopBits.eStopBits2,
                };
            }
        }

        public override ObservableCollection<Enum> EnumList => _compatibilityList;

        public string XmlAttributeName { get; }

        #endregion

        #region Members

        /// <summary>
        /// Sets the new selection for the property based on the passed in name.
        /// </summary>
        public override void UpdateNewSelectedValue(string stringValue)
        {
            // Same parsing rules as the other properties: an exact member name or numeric text,
            // otherwise the selection stays unchanged.
            if (Enum.TryParse(stringValue, out EStopBits newSelection))
            {
                NewSelectedValue = newSelection;
            }
        }

        #endregion

        #region Constructors
        public StopBitsProperty(string propertyNameKey, string xmlAttributeName, EStopBits defaultSelectedValue = EStopBits.eStopBits1)
                    : base(propertyNameKey, defaultSelectedValue)
        {
            XmlAttributeName = xmlAttributeName;
        }
        #endregion
    }

    public class BalanceConnectedProperty : DeviceEnumBaseProperty
    {
        #region Properties

        private ObservableCollection<Enum> _compatibilityList
        {
            get
            {
                // Select is listed first and acts as a placeholder that CheckEnumValue rejects.
                return new ObservableCollection<Enum>()
                {
                    BalanceConnected.Select,
                    BalanceConnected.Yes,
                    BalanceConnected.No,
                };
            }
        }

        public override ObservableCollection<Enum> EnumList => _compatibilityList;

        public string XmlAttributeName { get; }

        #endregion

        #region Members

        /// <summary>
        /// Sets the new selection for the property based on the passed in name.
        /// </summary>
        public override void UpdateNewSelectedValue(string stringValue)
        {
            if (Enum.TryParse(stringValue, out BalanceConnected newSelection))
            {
                NewSelectedValue = newSelection;
            }
        }

        /// <summary>
        /// Rejects the placeholder selection.
        /// </summary>
        protected override void CheckEnumValue(Enum value)
        {
            // The cast throws InvalidCastException if value belongs to another enum type; only
            // Select is rejected, so Yes, No and any other value, including the constructor
            // default None, pass this check.
            if ((BalanceConnected)value == BalanceConnected.Select)
            {
                throw new ArgumentException("Selection is required.");
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// The default None is not among the EnumList choices.
        /// </summary>
        public BalanceConnectedProperty(string propertyNameKey, string xmlAttributeName, BalanceConnected defaultSelectedValue = BalanceConnected.None)
                    : base(propertyNameKey, defaultSelectedValue)
        {
            XmlAttributeName = xmlAttributeName;
        }
        #endregion
    }

    /// <summary>
    /// Owns one BalanceData and re-raises its change notifications to this object's own
    /// subscribers.
    /// </summary>
    public class BalanceServiceTool : ObservableObject, IBalanceServiceTool
    {
        #region Members

        private BalanceData _balanceData = new BalanceData();

        #endregion // Members

        #region Accessors

        public BalanceData BalanceData => _balanceData;

        #endregion // Accessors

        #region Methods

        public void InitializeData()
        {
            // Subscribes only after initializing, so changes raised while the data initializes are
            // not forwarded; each call adds another subscription, so calling it twice raises two
            // events per change.
            _balanceData.InitializeData();
            _balanceData.PropertyChanged += Data_PropertyChanged;
        }

        /// <summary>
        /// Waits for the data store to send notification that the property has been changed. It will then call this classes
        /// PropertyChanged event so that the owner of this class will know it needs to update anything monitoring this data.
        /// </summary>
        private void Data_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // As in Rs232Data, the source property name is replaced by the fixed name
            // "Data_PropertyChanged".
            RaisePropertyChanged("Data_PropertyChanged");
        }

        #endregion // Methods
    }
}
