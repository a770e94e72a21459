using System.Collections.Generic;
using UnityEngine;

namespace ZendaRa
{
    public class UISpriteArray
    {
        /// <summary>
        /// The bag tab: 0 normal, 1 selected.
        /// </summary>
        public Sprite[] TabspecSpriteArray;

        /// <summary>
        /// The frame around a monster's icon, one for each quality.
        /// </summary>
        public Sprite[] QualityBoxSpriteArray;
    }

    /// <summary>
    /// The lab's sprites, from Resources/Texture/UI and Resources/Texture/QualityBox.
    /// </summary>
    public class MonsterCraftGameData : Singleton<MonsterCraftGameData>
    {
        public UISpriteArray UISpriteArray;

        public MonsterCraftGameData()
        {
            List<Sprite> qualityBoxes = new List<Sprite>();
            Sprite box;
            while ((box = Resources.Load<Sprite>("Texture/QualityBox/" + qualityBoxes.Count)) != null)
            {
                qualityBoxes.Add(box);
            }
            UISpriteArray = new UISpriteArray
            {
                TabspecSpriteArray = new[]
                {
                    Resources.Load<Sprite>("Texture/UI/tabspec_normal"),
                    Resources.Load<Sprite>("Texture/UI/tabspec_selected")
                },
                QualityBoxSpriteArray = qualityBoxes.ToArray()
            };
        }
    }
}
