/*
 * Declares a contract for slide test records whose fields are all settable strings, so any parsing
 * or validation is left to implementers or callers.
 */
using System.ComponentModel.DataAnnotations;
using PRIRONOR.Lars3.AnaNewDevices.Cellula.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Cellula.PerformanceTests.TestWithSlides
{
    public interface ISlideTestData
    {
        string Id { get; set; }

        string SerialNumber { get; set; }

        string LotNumber { get; set; }

        /// <summary>
        /// This is a string, so the interface fixes no date format.
        /// </summary>
        string ExpiryDate { get; set; }

        string NominalReferenceConcentration { get; set; }

        string ReferenceConcentration { get; set; }

        string RfidTolerance { get; set; }
    }
}
