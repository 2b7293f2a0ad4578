namespace ServerCore.Enum
{
    /// <summary>
    /// What a reel's effects stand for while it spins.
    /// </summary>
    public enum ReelSpinType
    {
        Normal,
        Anticipation,
    }
}
