/*
 * Fills the recipe book once, at first setup: each recipe in the game data gets a copy of
 * rowTemplate under list, one row below the last.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ZendaRa.StrategyGameKit;

namespace ZendaRa
{
    /// <summary>
    /// The recipe book: one line for each recipe, its materials, result, success rate and price.
    /// </summary>
    public class CraftBookView : PopupView
    {
        public Transform list;
        public Text rowTemplate;
        public float rowHeight = 40f;

        public override void InitOnce()
        {
            // Wires the close button, which pops this view.
            base.InitOnce();
            List<CharacterComposeData> recipes = StrategyGameData.Instance.characterComposeDataList;
            for (int i = 0; i < recipes.Count; i++)
            {
                CharacterComposeData recipe = recipes[i];
                Text row = Instantiate(rowTemplate, list);
                row.name = "Recipe" + (i + 1);
                // Row i sits i times rowHeight down; with the default 40, the third row (i = 2) is
                // at y -80.
                row.transform.localPosition = new Vector3(0f, -i * rowHeight, 0f);
                row.text = recipe.characterCompose1 + " + " + recipe.characterCompose2 + " = " + recipe.characterId
                    + "  " + recipe.successRate * 100f + "%  $" + recipe.gold;
                row.gameObject.SetActive(true);
            }
        }
    }
}
