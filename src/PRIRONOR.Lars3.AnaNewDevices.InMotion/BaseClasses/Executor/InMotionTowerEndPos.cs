namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.BaseClasses.Executor
{
    /// <summary>
    /// End position a tower (lift) is moved to.
    /// </summary>
    public enum InMotionTowerEndPos
    {
        TowerUp,
        TowerDown
    }
}
