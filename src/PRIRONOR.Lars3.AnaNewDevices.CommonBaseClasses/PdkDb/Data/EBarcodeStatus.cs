/*
 * Barcode reader connection status with localized labels; NotConnected is 0, so a default value
 * reads as not connected.
 */
using System.ComponentModel.DataAnnotations;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data
{
  public enum EBarcodeStatus
  {
    [Display(ResourceType = typeof(CommonBaseClassesText), Name = nameof(CommonBaseClassesText.NotConnected))]
    eBarcodeStatus_NotConnected = 0,

    [Display(ResourceType = typeof(CommonBaseClassesText), Name = nameof(CommonBaseClassesText.Connected))]
    eBarcodeStatus_Connected = 1
  }
}
