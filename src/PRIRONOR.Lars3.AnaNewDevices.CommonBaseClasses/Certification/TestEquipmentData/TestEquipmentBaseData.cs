/*
 * Base class for a table of test equipment properties: derived classes build the property list in
 * InitializeData, and this class wires up change notifications, combines the error and
 * unsaved-data flags, and resets every property.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.SevenDirect;

namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Certification.TestEquipmentData
{
    public abstract class TestEquipmentBaseData : ObservableObject
    {
        /// <summary>
        /// Each flag is true if any single property reports it; an empty property list yields
        /// false.
        /// </summary>
        public bool HasErrors => TestEquipmentInfo.Any(x => x.HasErrors);
        public bool HasUnsavedData => TestEquipmentInfo.Any(x => x.HasUnsavedData);

        public abstract String TableTitle { get; }

        public abstract IEnumerable<SingleTestEquipmentStringProperty> TestEquipmentInfo { get; }

        protected abstract void InitializeData();

        public abstract void InitializeWithNewValues(ServiceValuesRecord[] serviceValuesRecord);

        /// <summary>
        /// Change relaying only works after this has run; each call subscribes again, so if
        /// TestEquipmentInfo returns the same objects, a second call doubles the notifications per
        /// change.
        /// </summary>
        public void Initialize()
        {
            InitializeData();
            foreach (var info in TestEquipmentInfo)
            {
                info.PropertyChanged += Info_PropertyChanged;
            }
        }

        /// <summary>
        /// Any change on any child property is forwarded as one notification from this object,
        /// without the child's property name.
        /// </summary>
        void Info_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(Info_PropertyChanged));
        }

        public void ResetValues()
        {
            foreach (var info in TestEquipmentInfo)
            {
                info.Reset();
            }
        }


        protected TestEquipmentBaseData()
        {
        }
    }
}
