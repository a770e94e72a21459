using UnityEngine;

namespace ZendaRa.StrategyGameKit
{
    /// <summary>
    /// Marks the collider of a unit that can be hit; it sits on the same object as the collider.
    /// </summary>
    public class CharacterHurtBox : MonoBehaviour
    {
    }
}
