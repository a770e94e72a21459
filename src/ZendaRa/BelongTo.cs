namespace ZendaRa
{
    /// <summary>
    /// Where a monster sits in the lab.
    /// </summary>
    public enum BelongTo
    {
        NONE,
        BAG,
        COMPOUND_BOX,
        COMBAT_TEAM
    }
}
