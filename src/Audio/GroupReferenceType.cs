namespace AudioGame.Audio
{
    /// <summary>
    /// Describes the type of mixer group referenced, either BUS or VCA
    /// </summary>
    public enum GroupReferenceType
    {
        /// <summary>
        /// Mixer group kinds that a volume reference can point to.
        /// </summary>
        BUS,
        VCA
    }
}
