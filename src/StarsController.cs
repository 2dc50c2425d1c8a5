/*
 * Chooses which star pickups appear in a level and counts the stars the player earns.
 * GenerateSpawn draws standard positions and special-star slots until the selected count reaches
 * half of MaxStars. Standard stars are instantiated by CreateSelectedStandardStar. A special star
 * appears only when the IStarCreator with that slot's ID raises OnStarCreate. Stars are earned
 * from pickups and from recipe results, each raising OnGetStar and an achievement event. The
 * counts and pending special IDs go into a save pack whose AfterLoad restores them through Me and
 * refreshes the GUI counter.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LanleTix;
public class StarsController : TemporalSingleton<StarsController>, ISaveable
{
	/// <summary>
	/// AfterLoad writes MaxStars and the instance counts back through Me, so a StarsController with
	/// starCounter set must exist before loading. It installs the saved ID list itself as the live
	/// pending list.
	/// </summary>
	public class StarsControllerSave : ISavePack
	{
		public float StartingTime;
		public float TimeLeft;
		public int SavedMaxStars;
		public int EarnedStar;
		public int pickupStar;
		public int SpawnedStarsCount;
		public List<int> SpecialStarsIDToSpawn;
		public void AfterLoad()
		{
			StarsController.MaxStars = SavedMaxStars;
			TemporalSingleton<StarsController>.Me.MyEarnedStar = EarnedStar;
			TemporalSingleton<StarsController>.Me.StarPickUpCount = pickupStar;
			TemporalSingleton<StarsController>.Me.selectedStarsCount = SpawnedStarsCount;
			TemporalSingleton<StarsController>.Me.SelectedSpecialStarsID = SpecialStarsIDToSpawn;
			TemporalSingleton<StarsController>.Me.starCounter.Refresh();
		}
		public void BeforeSave()
		{
		}
		public bool BinaryData(out int id, out byte[] data)
		{
			data = null;
			id = int.MinValue;
			return false;
		}
		public void DeserializeBinary(Dictionary<int, byte[]> data)
		{
		}
	}
	[SerializeField]
	private List<Vector3> StandardStarsPosition;
	[SerializeField]
	private List<SpecialStarGroup> SpecialStarGroups;
	private List<Vector3> SelectedStandardStarsPosition = new List<Vector3>();
	private List<int> SelectedSpecialStarsID = new List<int>();
	/// <summary>
	/// The text form of id names the pickup asset loaded from the DUMMY bundle for both standard
	/// and special stars.
	/// </summary>
	private int id = 980;
	[HideInInspector]
	public int MyEarnedStar;
	/// <summary>
	/// Counts every standard and special star drawn. GenerateSpawn does not reset it, so draws from
	/// earlier calls or a loaded save count toward the half-of-MaxStars target.
	/// </summary>
	private int selectedStarsCount;
	[Range(0f, 1f)]
	public float HPTargetToTriggerStarSpawn;
	public GUIStarCounter starCounter;
	public int StarPickUpCount;
	private List<IStarCreator> starsCreatorCollection;
	public static int MaxStars { get; set; }
	public int SpawnedStarsCount => selectedStarsCount;
	public bool SaveInDefaultSave => false;
	public int SavePriority => 0;
	public static event Action OnGetStar;
	/// <summary>
	/// Each prefab is created at the controller's position and then moved to its selected position.
	/// </summary>
	public void CreateSelectedStandardStar()
	{
		foreach (Vector3 item in SelectedStandardStarsPosition)
		{
			UnityEngine.Object.Instantiate(Game.AssetBundles.LoadAsset<GameObject>(AssetBundleType.DUMMY, id.ToString()), base.transform.position, Quaternion.identity).transform.position = item;
		}
	}
	public void GetStar(int starsReward = 1)
	{
		MyEarnedStar += starsReward;
		if (StarsController.OnGetStar != null)
		{
			StarsController.OnGetStar();
		}
		Singleton<AchievementsManager>.Me.ExecuteEvent(AchievementsManager.Action.StarCollector, starsReward);
	}
	public void PickupStar()
	{
		StarPickUpCount++;
		Singleton<AchievementsManager>.Me.ExecuteEvent(AchievementsManager.Action.StarPickUp);
	}
	/// <summary>
	/// The Contains check keeps SpawnSpecialStar subscribed at most once per creator. The
	/// collection must already exist, which Init provides.
	/// </summary>
	public void Register(IStarCreator starCreator)
	{
		if (!starsCreatorCollection.Contains(starCreator))
		{
			starsCreatorCollection.Add(starCreator);
			starCreator.OnStarCreate += SpawnSpecialStar;
		}
	}
	public void Unregister(IStarCreator starCreator)
	{
		if (starsCreatorCollection.Contains(starCreator))
		{
			starCreator.OnStarCreate -= SpawnSpecialStar;
			starsCreatorCollection.Remove(starCreator);
		}
	}
	/// <summary>
	/// Clears the previous selection and draws one standard and one special star when possible. It
	/// then fills at random until selectedStarsCount reaches MaxStars / 2 with integer division;
	/// for example, MaxStars 11 gives a target of 5. If neither pool has anything left, it logs an
	/// error and stops.
	/// </summary>
	public void GenerateSpawn()
	{
		if (!CanGanerateStars())
		{
			return;
		}
		SelectedStandardStarsPosition.Clear();
		SelectedSpecialStarsID.Clear();
		if (CanDrawStandardStar())
		{
			DrawStandardStar();
		}
		if (CanDrawSpecialStar())
		{
			DrawSpecialStar();
		}
		while (selectedStarsCount < MaxStars / 2)
		{
			if (!DrawRandomStar())
			{
				Debug.LogError("Failed to create desired number of stars.");
				break;
			}
		}
	}
	public void RefreshCounter()
	{
		if (starCounter != null)
		{
			starCounter.Refresh();
		}
	}
	[ContextMenu("[SAVE] Create spawnList from stars on scene.")]
	public void SetSpawnerByFindAllStar()
	{
		StandardStarsPosition.Clear();
		StarPickup[] starPickups = UnityEngine.Object.FindObjectsOfType<StarPickup>();
		foreach (StarPickup starPickup in starPickups)
		{
			StandardStarsPosition.Add(starPickup.transform.position);
		}
	}
	/// <summary>
	/// The collection is created here, before any StarCreator can register. When no counter was
	/// assigned, it falls back to the first GUIStarCounter found in the scene.
	/// </summary>
	protected override void Init()
	{
		starsCreatorCollection = new List<IStarCreator>();
		if (starCounter == null)
		{
			starCounter = UnityEngine.Object.FindObjectOfType<GUIStarCounter>();
		}
		Game.SaveLoadManager.RegisterToSave(this);
	}
	protected virtual void Start()
	{
		TemporalSingleton<RecipesManager>.Me.OnRecipeTrueEnd += HandleRecipesManagerOnRecipeTrueEnd;
	}
	protected virtual void OnDestroy()
	{
		if (TemporalSingleton<RecipesManager>.Me != null)
		{
			TemporalSingleton<RecipesManager>.Me.OnRecipeTrueEnd -= HandleRecipesManagerOnRecipeTrueEnd;
		}
		Game.SaveLoadManager.UnregisterFromSave(this);
	}
	private void HandleRecipesManagerOnRecipeTrueEnd(Recipes.RecipeScoreData recipeHistory)
	{
		// Only results above one star pay out, at half the score rounded. For example, 3 stars
		// gives RoundToInt(1.5), which is 2 earned stars.
		if (recipeHistory.stars > 1.0)
		{
			GetStar(Mathf.RoundToInt(recipeHistory.stars / 2f));
		}
	}
	/// <summary>
	/// IDs not selected by GenerateSpawn are ignored. After spawning at the slot's transform, the
	/// ID is removed, so a repeated event from the same creator spawns nothing more.
	/// </summary>
	private void SpawnSpecialStar(int uniqueID)
	{
		if (!SelectedSpecialStarsID.Contains(uniqueID))
		{
			return;
		}
		foreach (SpecialStarGroup specialStarGroup in SpecialStarGroups)
		{
			SpecialStar specialStar = specialStarGroup.FindStarByID(uniqueID);
			if (specialStar != null)
			{
				UnityEngine.Object.Instantiate(Game.AssetBundles.LoadAsset<GameObject>(AssetBundleType.DUMMY, id.ToString()), specialStar.Transform.position, Quaternion.identity);
				SelectedSpecialStarsID.Remove(uniqueID);
			}
		}
	}
	/// <summary>
	/// When both kinds can be drawn, a roll of 0.6 or less picks a special star, which favours
	/// special stars about 60 to 40. It returns false only when neither kind can be drawn.
	/// </summary>
	private bool DrawRandomStar()
	{
		bool canDrawSpecial = CanDrawSpecialStar();
		bool canDrawStandard = CanDrawStandardStar();
		if (!canDrawSpecial && !canDrawStandard)
		{
			return false;
		}
		if (canDrawSpecial && canDrawStandard)
		{
			if (UnityEngine.Random.Range(0f, 1f) <= 0.6f)
			{
				DrawSpecialStar();
			}
			else
			{
				DrawStandardStar();
			}
		}
		else if (canDrawSpecial)
		{
			DrawSpecialStar();
		}
		else
		{
			DrawStandardStar();
		}
		return true;
	}
	private bool CanDrawStandardStar()
	{
		return StandardStarsPosition.Count > 0;
	}
	/// <summary>
	/// A group counts only when it still has an unmarked slot and has not reached its caps, the
	/// same test DrawSpecialStar applies.
	/// </summary>
	private bool CanDrawSpecialStar()
	{
		foreach (SpecialStarGroup specialStarGroup in SpecialStarGroups)
		{
			if (specialStarGroup.HasAnySpawnReadyStar() && !specialStarGroup.IsInvalidSpecialStarGroup(MaxStars))
			{
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Shuffling a copy gives eligible groups a random turn without reordering SpecialStarGroups.
	/// The first eligible group gets one star, which is marked so it cannot be drawn again.
	/// </summary>
	private void DrawSpecialStar()
	{
		List<SpecialStarGroup> list = new List<SpecialStarGroup>(SpecialStarGroups);
		list.Shuffle();
		foreach (SpecialStarGroup item in list)
		{
			if (item.HasAnySpawnReadyStar() && !item.IsInvalidSpecialStarGroup(MaxStars))
			{
				SpecialStar randomSpawnReadyStar = item.GetRandomSpawnReadyStar();
				item.MarkStarForSpawn(randomSpawnReadyStar.ID);
				SelectedSpecialStarsID.Add(randomSpawnReadyStar.ID);
				selectedStarsCount++;
				break;
			}
		}
	}
	/// <summary>
	/// Removing the drawn position from StandardStarsPosition means each position is picked at most
	/// once, and the pool shrinks with every draw.
	/// </summary>
	private void DrawStandardStar()
	{
		if (CanDrawStandardStar())
		{
			int index = UnityEngine.Random.Range(0, StandardStarsPosition.Count);
			SelectedStandardStarsPosition.Add(StandardStarsPosition[index]);
			StandardStarsPosition.RemoveAt(index);
			selectedStarsCount++;
		}
	}
	private int GetSpecialStarCount()
	{
		int spawnPositionCount = 0;
		foreach (SpecialStarGroup specialStarGroup in SpecialStarGroups)
		{
			spawnPositionCount += specialStarGroup.SpawnPositionCount;
		}
		return spawnPositionCount;
	}
	/// <summary>
	/// Refuses to draw when either pool is empty, or when both pools together hold fewer slots than
	/// MaxStars / 2. For example, 3 standard slots and 1 special slot with MaxStars 10 fails,
	/// because 4 is less than 5.
	/// </summary>
	private bool CanGanerateStars()
	{
		if (StandardStarsPosition.Count == 0)
		{
			Debug.LogError("StandardStarsPosition cannot be empty.");
			return false;
		}
		if (GetSpecialStarCount() == 0)
		{
			Debug.LogError("SpecialStarsPosition cannot be empty.");
			return false;
		}
		if (StandardStarsPosition.Count + GetSpecialStarCount() < MaxStars / 2)
		{
			Debug.LogError("Total stars spawner count cannot be less than half of maxStars");
			return false;
		}
		return true;
	}
	/// <summary>
	/// SpecialStarsIDToSpawn is given the live SelectedSpecialStarsID list object itself, not a
	/// copy.
	/// </summary>
	public ISavePack SaveYourself()
	{
		return new StarsControllerSave
		{
			StartingTime = PelneLorManager.StartingTime,
			TimeLeft = PelneLorManager.GameTime,
			SavedMaxStars = MaxStars,
			EarnedStar = MyEarnedStar,
			SpawnedStarsCount = selectedStarsCount,
			pickupStar = StarPickUpCount,
			SpecialStarsIDToSpawn = SelectedSpecialStarsID
		};
	}
}
