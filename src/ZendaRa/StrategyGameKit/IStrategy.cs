namespace ZendaRa.StrategyGameKit
{
    /// <summary>
    /// Marks a unit that takes part in the strategy game.
    /// </summary>
    public interface IStrategy
    {
    }
}
