/*
 * Declares a Cellula result record with the same three members as Aquarius, but its status is
 * typed ECellulaStatus.
 */
using System;
using System.Xml.Serialization;

namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Cellula
{
    public interface ICellulaResult : IGenericRecord, IXmlSerializable
    {
        string method_id { get; set; }
        ECellulaStatus overall_status { get; set; }
        DateTime finished_date_time { get; set; }
    }
}
