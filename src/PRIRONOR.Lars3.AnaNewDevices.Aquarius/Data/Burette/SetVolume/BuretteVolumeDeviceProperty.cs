/*
 * Defines the burette volume as an enum property with the choices 2, 5 and 10 mL, where None means
 * no volume has been picked. Text from the user is turned back into an enum value by display name,
 * and None is the value CheckEnumValue rejects.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.Counters;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.DeviceProperties;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using System;
using System.Collections.ObjectModel;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.Burette.SetVolume
{

    public class BuretteVolumeDeviceProperty : DeviceEnumBaseProperty
    {
        /// <summary>
        /// Expression-bodied, so every access returns a fresh collection; None is not among the
        /// listed choices.
        /// </summary>
        private ObservableCollection<Enum> _buretteVolumeList => new ObservableCollection<Enum>()
        {
            BuretteVolume.TwoML,
            BuretteVolume.FiveML,
            BuretteVolume.TenML
        };

        public override ObservableCollection<Enum> EnumList => _buretteVolumeList;

        public override Type PropertyType => typeof(int);

        public BuretteVolumeDeviceProperty(string propertyName, BuretteVolume defaultValue) : base(propertyName, defaultValue)
        {

        }

        public override void UpdateNewSelectedValue(string stringValue)
        {
            try
            {
                var newValue = BuretteVolume.None;

                try
                {
                    // An unknown display name throws here; the catch keeps newValue at None, so
                    // unmatched text becomes None instead of an error.
                    newValue = GetEnumFromDisplayName<BuretteVolume>(stringValue);
                }
                catch
                {
                    // the Value not exists yet
                }

                NewSelectedValue = newValue;
            }
            catch
            {
                // Do not rethrow
            }
        }

        public override void UpdateCurrentAndDefaultValue(string value)
        {
            // Only the current value is replaced; the default value is left as it was.
            CurrentValue = value;
        }

        protected override void CheckEnumValue(Enum value)
        {
            if ((BuretteVolume)value == BuretteVolume.None)
            {
                throw new ArgumentException(AquariusText.SelectVolume);
            }
        }
    }

}
