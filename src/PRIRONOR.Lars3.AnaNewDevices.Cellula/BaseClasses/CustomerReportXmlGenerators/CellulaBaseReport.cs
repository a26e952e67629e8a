/*
 * Abstract base for Cellula test reports: it inherits its behaviour from
 * AnaNewDevicesCertificateBaseReport and adds only the CellulaTest type as its TestTypeEnum.
 */
using System;
using PRIRONOR.Lars3.AnaNewDevices.Cellula.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.CustomerReportXmlGenerators;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;

namespace PRIRONOR.Lars3.AnaNewDevices.Cellula.BaseClasses.CustomerReportXmlGenerators
{
    /// <summary>
    /// 测试报告基类
    /// </summary>
    public abstract class CellulaBaseReport : AnaNewDevicesCertificateBaseReport
    {
        /// <summary>
        /// Returns the CellulaTest Type object, not an instance; derived reports inherit this
        /// unless they override it again.
        /// </summary>
        protected override Type TestTypeEnum => typeof(CellulaTest);

        /// <summary>
        /// 构造函数
        /// </summary>
        public CellulaBaseReport(ICustomerReport customerReport, string deviceName) : base(customerReport, deviceName)
        {

        }

    }
}
