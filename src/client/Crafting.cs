/*
 * Keeps a fixed recipe list and turns it into UI. UpdateRecipes rebuilds CraftingList's children
 * as text buttons, one for each recipe that is craftable or marked persistant; a button is enabled
 * only when Inventory holds every ingredient. Craft checks the ingredients again, takes them from
 * Inventory, adds the result and rebuilds the list. Init must run before either method, and
 * CraftingList must be set before UpdateRecipes is called.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Crafting {
	public static GameObject CraftingList;
	public static bool requestRefresh = false;
	private static List<Recipe> recipes = new List<Recipe>();

	public static void Init() {
		// The list is reset, so calling Init again does not add duplicates.
		recipes = new List<Recipe>();
		AddRecipe(false, false, new ItemStack(Block.GLASS, 1), new ItemStack(Block.SAND, 2));
		AddRecipe(false, false, new ItemStack(Block.STONE_SLAB, 2), new ItemStack(Block.STONE, 1));
		AddRecipe(false, false, new ItemStack(Block.STONE_STAIRS, 1), new ItemStack(Block.STONE, 2));
		AddRecipe(true, false, new ItemStack(Block.PICK_STONE, 1), new ItemStack(Block.STONE, 3), new ItemStack(Block.OAK_LOG, 2));
		AddRecipe(true, true, new ItemStack(Block.JETPACK, 1), new ItemStack(Block.ORE_COPPER, 4), new ItemStack(Block.ORE_IRON, 2), new ItemStack(Block.ORE_DIAMOND, 1));
	}

	private static void AddRecipe(bool persistant, bool showAd, ItemStack result, params ItemStack[] ingredients) {
		// A recipe's id is its index in the list, which Craft uses to look it up.
		recipes.Add(new Recipe(recipes.Count, persistant, showAd, result, ingredients));
	}

	private static bool CanCraft(Recipe recipe) {
		foreach (ItemStack ingredient in recipe.ingredients) {
			if (Inventory.GetAmount(ingredient.type) < ingredient.amount) {
				return false;
			}
		}
		return true;
	}

	public static void UpdateRecipes() {
		requestRefresh = false;
		Transform list = CraftingList.transform;
		// Children are destroyed from the last index down to the first.
		for (int i = list.childCount - 1; i >= 0; i--) {
			Object.Destroy(list.GetChild(i).gameObject);
		}
		foreach (Recipe recipe in recipes) {
			bool craftable = CanCraft(recipe);
			if (!recipe.persistant && !craftable) {
				continue;
			}
			// This gives text such as "1 Stone Pickaxe = 3 Stone + 2 Oak Log".
			string text = recipe.result.amount + " " + recipe.result.type.iconName + " =";
			for (int i = 0; i < recipe.ingredients.Length; i++) {
				text += (i > 0 ? " +" : "") + " " + recipe.ingredients[i].amount + " " + recipe.ingredients[i].type.iconName;
			}
			GameObject item = new GameObject(recipe.result.type.iconName.Replace(" ", ""));
			item.transform.SetParent(list);
			// The recipe id is kept on the item, and it is the value Craft takes.
			item.AddComponent<CraftingItem>().recipeID = recipe.id;
			item.AddComponent<Text>().text = text;
			item.AddComponent<Button>().interactable = craftable;
		}
	}

	public static void Craft(int recipeID) {
		Recipe recipe = recipes[recipeID];
		if (!CanCraft(recipe)) {
			return;
		}
		foreach (ItemStack ingredient in recipe.ingredients) {
			// CanCraft has just passed, so each amount stays at zero or above.
			Inventory.SetAmount(ingredient.type, Inventory.GetAmount(ingredient.type) - ingredient.amount);
		}
		int amount = Inventory.GetAmount(recipe.result.type);
		Inventory.SetAmount(recipe.result.type, amount + recipe.result.amount);
		// BringToSecond is called only when the inventory held none of the result before this
		// craft.
		if (amount <= 0) {
			Inventory.BringToSecond(recipe.result.type);
		}
		UpdateRecipes();
		// An ad shows only for a showAd recipe, which here is the jetpack, and only once enough
		// time has passed since the last one.
		if (recipe.showAd && Test.timeSinceLastAd >= Test.timeBetweenAds) {
			MainMenu.ShowAd();
		}
	}
}
