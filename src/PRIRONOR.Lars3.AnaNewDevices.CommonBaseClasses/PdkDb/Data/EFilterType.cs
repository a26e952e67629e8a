namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data
{
  /// <summary>
  /// Reference materials (filters) used to check a spectrophotometer. Reports use the member name as
  /// the item id of the reference material.
  /// </summary>
  public enum EFilterType
  {
    PhotometricAccuracy,
    WavelengthAccuracy,
    Straylight,
    Holmium600To700,
    Neon585,
    Neon703,
    Argon840,
    Didymium
  }
}
