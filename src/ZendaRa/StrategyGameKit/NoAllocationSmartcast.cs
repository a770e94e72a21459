using UnityEngine;

namespace ZendaRa.StrategyGameKit
{
    public enum MyRaycastType
    {
        FOOT,
        SIDE_LEFT,
        SIDE_RIGHT
    }

    /// <summary>
    /// What a cast needs of the unit it belongs to.
    /// </summary>
    public interface IMob
    {
        /// <summary>
        /// The unit's front at its side height; the side casts run at this height.
        /// </summary>
        Vector3 RightSidesPosition { get; }
    }

    /// <summary>
    /// One ray from a unit, cast again each frame with the same settings. The unit's position is
    /// at its feet. The foot cast starts Length above the feet and goes down; the side casts start
    /// at the unit's middle and go right or left, as the sign of Extent.x says. Each reaches
    /// Length plus LookAhead, so a hit nearer than Length means the unit overlaps what it hit.
    /// </summary>
    public class NoAllocationSmartcast
    {
        public IMob Mob { get; set; }
        public MyRaycastType RaycastType { get; set; }

        /// <summary>
        /// The feet's width and height for the foot cast, the side's width for a side cast.
        /// </summary>
        public Vector3 Extent { get; set; }

        public Transform Transform { get; set; }
        public LayerMask LayerMask { get; set; }

        /// <summary>
        /// How far past Length the cast looks.
        /// </summary>
        public float LookAhead { get; set; }

        /// <summary>
        /// The feet height for the foot cast, the side width for a side cast.
        /// </summary>
        public float Length
        {
            get { return RaycastType == MyRaycastType.FOOT ? Extent.y : Mathf.Abs(Extent.x); }
        }

        public RaycastHit2D GetRaycastHit()
        {
            Vector2 origin;
            Vector2 direction;
            Vector3 position = Transform.position;
            if (RaycastType == MyRaycastType.FOOT)
            {
                origin = new Vector2(position.x, position.y + Length);
                direction = new Vector2(0f, -1f);
            }
            else
            {
                origin = new Vector2(position.x, Mob.RightSidesPosition.y);
                direction = new Vector2(Mathf.Sign(Extent.x), 0f);
            }

            return Physics2D.Raycast(origin, direction, Length + LookAhead, LayerMask);
        }
    }
}
