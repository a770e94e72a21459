/*
 * Holds a character's requested horizontal and vertical Direction, and Reset sets both to None.
 */
namespace ZendaRa.StrategyGameKit
{
    public class CharacterMoveDirection
    {
        public Direction horizontalDirection;
        public Direction verticalDirection;

        public void Reset()
        {
            horizontalDirection = Direction.None;
            verticalDirection = Direction.None;
        }

    }
}
