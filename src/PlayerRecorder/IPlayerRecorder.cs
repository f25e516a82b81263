namespace PlayerRecorder
{
    /// <summary>
    /// Anything a recording session can take snapshots of.
    /// </summary>
    public interface IPlayerRecorder
    {
        PlayerState Record();
    }
}
