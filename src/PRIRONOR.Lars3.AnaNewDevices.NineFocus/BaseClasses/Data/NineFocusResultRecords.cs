using System;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.NineFocus;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses.Data
{
    /// <summary>
    /// The part of a NineFocus result record that NineFocusTableHelper reads when a method's
    /// result file is loaded as a PDK database: which method ran, its overall status and when it
    /// finished. PdkDbUtility finds the record class by the type name the instrument writes, so
    /// each result record type has its own class below; other parameters of the file are skipped.
    /// </summary>
    public abstract class NineFocusResultRecord : GenericRecord, INineFocusResult
    {
        public string method_id { get; set; }

        public ENineFocusStatus overall_status { get; set; }

        public DateTime finished_date_time { get; set; }
    }

    /// <summary>Result of the stirrer test of an EasyMix.</summary>
    public class LarsEasyMixStirrerRecord : NineFocusResultRecord
    {
    }

    /// <summary>Result of the digital input test.</summary>
    public class LarsDigitalInputRecord : NineFocusResultRecord
    {
    }

    /// <summary>Result of the pressure sensor test.</summary>
    public class LarsPressureSensorRecord : NineFocusResultRecord
    {
    }

    /// <summary>Result of a conductivity module NTC adjustment.</summary>
    public class LarsCondAdjustRecord : NineFocusResultRecord
    {
    }
}
