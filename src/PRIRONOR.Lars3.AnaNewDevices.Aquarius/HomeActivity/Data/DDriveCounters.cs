/*
 * Describes the six D-Drive wear counters for a status and statistics view by exposing one fixed
 * text id for the group and a list of counter properties. Each counter couples a text id with an
 * address member of AquariusConstants, and all six sit together in one DevicePropertiesList.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.DDrive.SetCounters;
using System.Collections.Generic;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.Counters;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.ModifyMultipleData;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.HomeActivity.Data;


namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.HomeActivity.Data
{
    /// <summary>
    /// D-Drive wear counters: piston strokes, blocks and motor, valve moves and blocks, plus piston
    /// strokes at high temperature.
    /// </summary>
    public class DDriveCounters : IDDriveCounters
    {
        #region IStatusAndStatisticsProperty Members

        /// <summary>
        /// Fixed text id for the whole counter group, in the same "Aquarius:" form as the counter
        /// ids; it never changes between calls.
        /// </summary>
        public string NameTextId
        {
            get
            {
                return "Aquarius:CountersDDrive";
            }
        }

        /// <summary>
        /// Each access returns a fresh list, so changes made by one caller are not seen by others.
        /// </summary>
        public List<IDevicePropertiesList> DeviceProperties
        {
            get
            {
                // Builds one DevicePropertiesList holding six entries in a fixed order; each wraps
                // a CounterIntProperty named by its text id and points it at that counter's
                // address member. Adding a counter means adding one entry here, with its own text
                // id and address.
                return new List<IDevicePropertiesList>
                {
                    new DevicePropertiesList(new List<SingleStringBaseDeviceProperty>
                    {
                        new SingleStringDeviceProperty(new CounterIntProperty("Aquarius:PistonStroke"), string.Empty, AquariusConstants.GetDDrivePistonStrokeCounterPropertyAddress, 1),
                        new SingleStringDeviceProperty(new CounterIntProperty("Aquarius:PistonBlocked"), string.Empty, AquariusConstants.GetDDrivePistonBlockedCounterPropertyAddress, 1),
                        new SingleStringDeviceProperty(new CounterIntProperty("Aquarius:PistonMotor"), string.Empty, AquariusConstants.GetDDrivePistonMotorCounterPropertyAddress, 1),
                        new SingleStringDeviceProperty(new CounterIntProperty("Aquarius:ValveMove"), string.Empty, AquariusConstants.GetDDriveValveMoveCounterPropertyAddress, 1),
                        new SingleStringDeviceProperty(new CounterIntProperty("Aquarius:ValveBlocked"), string.Empty, AquariusConstants.GetDDriveValveBlockedCounterPropertyAddress, 1),
                        new SingleStringDeviceProperty(new CounterIntProperty("Aquarius:PistonStrokeHighTemp"), string.Empty, AquariusConstants.GetDDrivePistonStrokeHighTempCounterPropertyAddress, 1)
                    }, 1)
                };
            }
        }

        #endregion
    }
}
