using System;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Cellula;

namespace PRIRONOR.Lars3.AnaNewDevices.Cellula.BaseClasses.Data
{
    /// <summary>
    /// The record of the result file a Cellula test method writes (every test but the slide tests):
    /// which method ran, its overall status and when it finished. CellulaTableHelper reads it when
    /// the file is loaded as a PDK database, which finds the record class by the type name the
    /// instrument writes; other parameters of the file are skipped.
    /// </summary>
    public class CellulaResultRecord : GenericRecord, ICellulaResult
    {
        public string method_id { get; set; }

        public ECellulaStatus overall_status { get; set; }

        public DateTime finished_date_time { get; set; }
    }
}
