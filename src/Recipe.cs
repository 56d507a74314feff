/// <summary>
/// Fixed record of a recipe: an id, the ItemStack it yields, its ingredient stacks and two flags,
/// all set at construction.
/// </summary>
public class Recipe
{
	
	public Recipe(int id, bool persistant, bool showAd, ItemStack result, ItemStack[] ingredients)
	{
		this.id = id;
		this.result = result;
		this.ingredients = ingredients;
		this.persistant = persistant;
		this.showAd = showAd;
	}

	public readonly int id;

	public readonly ItemStack result;

	public readonly ItemStack[] ingredients;

	public readonly bool persistant;

	public readonly bool showAd;
}
