/*
 * Declares a settable service tool description: filter type, identifying strings for material,
 * user, manufacturer, article, serial and certificate, plus certificate and expiry dates.
 */
using System;

namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Osmanthus
{
    public interface IServiceTool_DescriptionRecord
    {
        EFilterType filter_type { get; set; }
        string material_id { get; set; }
        string username { get; set; }
        string manufacturer { get; set; }
        string article_id { get; set; }
        string serial_id { get; set; }
        string certificate_id { get; set; }
        DateTime certificate_date { get; set; }
        DateTime expired_date { get; set; }
    }
}
