/*
 * Declares a NineFocus result record with method id, finish time and an ENineFocusStatus overall
 * status, which defaults to Failed.
 */
using System;
using System.Xml.Serialization;


namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.NineFocus
{
    public interface INineFocusResult : IGenericRecord, IXmlSerializable
    {
        string method_id { get; set; }
        ENineFocusStatus overall_status { get; set; }
        System.DateTime finished_date_time { get; set; }
    }
}
