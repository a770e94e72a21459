namespace ZendaRa.StrategyGameKit
{
    /// <summary>
    /// The side a unit fights on.
    /// </summary>
    public enum CharacterType
    {
        Player,
        Opponent
    }
}
