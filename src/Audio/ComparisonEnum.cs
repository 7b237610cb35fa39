namespace AudioGame.Audio
{
    /// <summary>
    /// Defines how a certain parameter should reach its target value
    /// </summary>
    public enum ComparisonEnum
    {
        EQUAL,
        BIGGER,
        LESSER
    }
}
