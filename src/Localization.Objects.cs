using Recipes;

public static partial class Localization
{
	/// <summary>
	/// The text of a game object's name, by the key its kind uses (e.g. "recipe_" + ID,
	/// "container_" + id). Anything else is looked up by its ToString().
	/// </summary>
	public static string Get(object target, bool warnIfMissing = true)
	{
		string key = GetKey(target);
		if (key == null)
		{
			return null;
		}
		if (warnIfMissing && !Exists(key))
		{
			UnityEngine.Debug.LogWarning("Localization key not found: " + key);
		}
		return Get(key);
	}

	public static string GetKey(object target)
	{
		switch (target)
		{
			case null:
				return null;
			case string key:
				return key;
			case Recipe recipe:
				return "recipe_" + recipe.ID;
			case ProductGroup productGroup:
				return productGroup.NameLocId;
			case Product product:
				return product.group != null ? product.group.NameLocId : product.name;
			case ProductPartStats stats:
				return string.IsNullOrEmpty(stats.CustomNameID) ? ProductGroup.LOCALIZATION_PREFIX + stats.productID : stats.CustomNameID;
			case DishComponentData component:
				return "component_" + component.GeneratedID;
			case Tool tool:
				return "tool_" + tool.id;
			case Container container:
				return "container_" + container.id;
			case WorkStand workStand:
				return "workstand_" + workStand.id;
			case DummyMovable dummy:
				return "dummy_" + dummy.id;
			default:
				return target.ToString();
		}
	}

	/// <summary>
	/// The localized name of a baking hashtag id.
	/// </summary>
	public static string GetBakingHashtag(string hashtag)
	{
		return Get(Baking.BakingHashtag.LOCALIZATION_PREFIX + hashtag);
	}

	/// <summary>
	/// The localized name of a baking hashtag category.
	/// </summary>
	public static string GetBakingHashtagCategory(string category)
	{
		return Get(Baking.HashtagCategoryData.LOCALIZATION_PREFIX + category);
	}
}
