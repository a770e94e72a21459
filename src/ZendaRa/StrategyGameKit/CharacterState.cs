namespace ZendaRa.StrategyGameKit
{
    /// <summary>
    /// What a unit is doing. A movement takes control when the state is set to its own.
    /// </summary>
    public enum CharacterState
    {
        DEFAULT,
        GROUND,
        AIR,
        BLASTUP,
        STANDSTILL,
        DAMAGED,
        DEAD
    }
}
