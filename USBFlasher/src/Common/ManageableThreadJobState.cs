namespace Common
{
    public enum ManageableThreadJobState
    {
        mtjNotStarted,
        mtjRunning,
        mtjFinished
    }
}
