namespace ZendaRa
{
    /// <summary>
    /// Why the coin shop was opened: from a coin button, or for want of gold.
    /// </summary>
    public enum LastViewEnterType
    {
        HomeButton,
        NoCoin
    }
}
