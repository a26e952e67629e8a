namespace PRIRONOR.Lars3.Balance.MinWeigh
{
    /// <summary>
    /// How the minimum weight of a min-weigh setting is determined.
    /// </summary>
    public enum MinWeighType
    {
        Static,
        StaticWithSynerexAlnolorCertivicate,
        Dynamic
    }
}
