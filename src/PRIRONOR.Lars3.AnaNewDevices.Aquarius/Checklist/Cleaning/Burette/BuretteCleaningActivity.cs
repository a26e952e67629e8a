/*
 * Defines the burette cleaning checklist activity by giving the shared Aquarius module checklist
 * base a fixed set of values: a localized name, the Burette module type and a section id. The
 * constructor takes the burette cleaning list and the services and passes all of them to the base
 * unchanged. The checklist steps and any device work are therefore inherited from that base class.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleChecklist;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleManager.Connected;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Checklist.Cleaning.Burette
{
    /// <summary>
    /// This class contains methods related to burette cleaning of the Aquarius
    /// </summary>
    public class BuretteCleaningActivity : AquariusModuleChecklistBaseActivity
    {
        #region overrides
        /// <inheritdoc />
        public override string Name
        {
            // The display name is read from the localized resource text rather than written as a
            // literal.
            get { return AquariusText.BuretteCleaningTitle; }
        }

        /// <inheritdoc />
        public override ModuleType ModuleType
        {
            // This value ties the activity to the burette module; the DDrive activity differs only
            // here, in its name, its section id and its list type.
            get { return ModuleType.Burette; }
        }

        /// <inheritdoc />
        protected override string SectionId
        {
            // A fixed key for this checklist section, distinct from the DDrive activity's
            // "DDriveCleaning" key.
            get { return "BuretteCleaning"; }
        }

        /// <inheritdoc />
        protected override string SectionTitle
        {
            get { return ""; }
        }
        #endregion
        #region constructor
        /// <summary>
        /// The initialization constructor.
        /// </summary>
        public BuretteCleaningActivity(IBuretteCleaningList checklist, ICore core, IDeviceCommunication deviceCommunication,
            IConnectedModuleManager moduleManager, IRecordService recordService, IArmService armService)
            : base(checklist, core, deviceCommunication, moduleManager, recordService, armService)
        {
        }
        #endregion
    }
}
