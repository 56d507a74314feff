/*
 * Sends its recipeID to Crafting.Craft when clicked.
 */
using UnityEngine;

public class CraftingItem : MonoBehaviour {
	public int recipeID = 0;

	public void Craft() {
		Crafting.Craft(recipeID);
	}
}
