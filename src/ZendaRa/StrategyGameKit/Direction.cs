namespace ZendaRa.StrategyGameKit
{
    /// <summary>
    /// A way a unit is told to move.
    /// </summary>
    public enum Direction
    {
        None,
        Left,
        Right
    }
}
