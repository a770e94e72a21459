namespace ZendaRa.StrategyGameKit
{
    /// <summary>
    /// What a unit is showing. Each name other than NONE is also the name of its Spine clip.
    /// </summary>
    public enum AnimationState
    {
        NONE,
        IDLE,
        WALK,
        ATTACK,
        BLASTUP
    }
}
