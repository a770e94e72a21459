using System;

namespace ZendaRa.StrategyGameKit
{
    /// <summary>
    /// Tells about a hit a unit took.
    /// </summary>
    public class DamageInfoEventArgs : EventArgs
    {
    }
}
