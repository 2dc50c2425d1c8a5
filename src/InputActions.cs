/*
 * Central table of input action names as string constants, so code refers to an action by a
 * compile-time identifier instead of repeating the literal. The identifier and its string often
 * differ, for example UIAccept holds "UISubmit" and WalkRun holds "Run", so search by the constant
 * rather than by its text. Because these are const, their values are copied into each calling
 * assembly at compile time, so changing a string requires rebuilding every user.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public static class InputActions
{
	/// <summary>
	/// UI navigation and confirm or cancel actions; the numbered 2 and 3 variants are separate
	/// action names, not aliases of the first.
	/// </summary>
	public const string UIHorizontal = "UIHorizontal";

	public const string UIVertical = "UIVertical";

	public const string UITabs = "UITabs";

	public const string UINext = "UI Next";

	public const string UIPrevious = "UI Previous";

	public const string UIAccept = "UISubmit";

	public const string UICancel = "UICancel";

	public const string UIAccept2 = "UISubmit2";

	public const string UICancel2 = "UICancel2";

	public const string UICancel3 = "UICancel3";

	/// <summary>
	/// Player movement axes; the strings contain spaces and must match exactly, including case.
	/// </summary>
	public const string MoveHorizontal = "Horizontal Movement";

	public const string MoveVertical = "Vertical Movement";

	/// <summary>
	/// Context axes, named Strategy in code but "Context" in the string.
	/// </summary>
	public const string StrategyHorizontal = "Context Horizontal";

	public const string StrategyVertical = "Context Vertical";

	public const string StrategyRotateHorizontal = "Context Rotate Horizontal";

	public const string StrategyRotateVertical = "Context Rotate Vertical";

	public const string StrategyAltRotateHorizontal = "Context Alt Rotate Horizontal";

	/// <summary>
	/// Camera look axes, whose names include parentheses.
	/// </summary>
	public const string CameraHorizontal = "Look (horizontal)";

	public const string CameraVertical = "Look (vertical)";

	/// <summary>
	/// General gameplay buttons; this Accept is a different action from UIAccept, which holds
	/// "UISubmit".
	/// </summary>
	public const string LeftClick = "Left Click";

	public const string RightClick = "Right Click";

	public const string Accept = "Accept";

	public const string SpecialAction = "Special Action";

	public const string Cancel = "Cancel";

	public const string Menu = "Menu";

	/// <summary>
	/// AdvancedControls holds the name "Object Manipulation".
	/// </summary>
	public const string AdvancedControls = "Object Manipulation";

	public const string Throw = "Throw";

	public const string Photomode = "Photomode";

	/// <summary>
	/// Four separate timer adjustments: minutes and seconds, each up and down.
	/// </summary>
	public const string TimerMinutesUp = "Timer Minutes Up";

	public const string TimerMinutesDown = "Timer Minutes Down";

	public const string TimerSecondsUp = "Timer Seconds Up";

	public const string TimerSecondsDown = "Timer Seconds Down";

	/// <summary>
	/// Pick mode and pick range actions; the parenthesised words are part of the names.
	/// </summary>
	public const string ChangePickMode = "Change Pick Mode (type)";

	public const string PickRangeUp = "Pick More (amount)";

	public const string PickRangeDown = "Pick Less (amount)";

	public const string Scroll = "Scroll";

	/// <summary>
	/// WalkRun holds only "Run".
	/// </summary>
	public const string WalkRun = "Run";

	public const string NoGravity = "No Gravity";

	public const string TutorialWindow = "Tutorial Window";

	public const string WinterTutorialWindow = "Winter Tutorial Window";

	public const string Crouch = "Crouch";

	public const string SortNext = "Sort Next";

	public const string SortPrevious = "Sort Previous";

	public const string Screenshot = "Screenshot";

	public const string Quicksave = "Quicksave";

	public const string Toggle = "Toggle Action";

	public const string BakingTutorialTrigger = "Baking Tutorial Trigger";

	/// <summary>
	/// Chaos gun firing has a main and two alternate action names, plus next and previous mode
	/// cycling.
	/// </summary>
	public const string ChaosGunShoot = "Chaos Gun Shoot";

	public const string ChaosGunShootAlt1 = "Chaos Gun Shoot Alt1";

	public const string ChaosGunShootAlt2 = "Chaos Gun Shoot Alt2";

	public const string ChaosGunNextMode = "Chaos Gun Next Mode";

	public const string ChaosGunPreviousMode = "Chaos Gun Previous Mode";

	/// <summary>
	/// Gamepad button names used directly as actions.
	/// </summary>
	public const string LeftStickButton = "Left Stick Button";

	public const string RightStickButton = "Right Stick Button";

	public const string LeftShoulderButton = "Left Shoulder Button";

	public const string RightShoulderButton = "Right Shoulder Button";

	public const string DPadUp = "D-Pad Up";

	public const string DPadDown = "D-Pad Down";

	/// <summary>
	/// Recipe menu actions use names without spaces, unlike most entries above.
	/// </summary>
	public const string RecipeSelected = "RecipeSelected";

	public const string RecipeLevelChanged = "RecipeLevelChanged";

	public const string RecipeMoreDetails = "RecipeMoreDetails";

	public const string RecipeLessDetails = "RecipeLessDetails";

	public const string RecipeBuy = "RecipeBuy";

	public const string SelectDishOfTheDay = "SelectDishOfTheDay";

	public const string RecipeMenuStartDay = "RecipeMenuStartDay";

	public const string RecipeMenuAddAllRecipes = "RecipeMenuAddAllRecipes";

	public const string RecipeMenuRemoveAllRecipes = "RecipeMenuRemoveAllRecipes";

	public const string RecipeMenuEnableSort = "RecipeMenuEnableSort";

	public const string RecipeMenuSort1 = "RecipeMenuSort1";

	public const string RecipeMenuSort2 = "RecipeMenuSort2";

	public const string RecipeMenuSort3 = "RecipeMenuSort3";

	/// <summary>
	/// Shelter handbook actions are written without spaces, while the Shelter entries from
	/// ShelterRifleZoom on use spaced names, so copy the exact form.
	/// </summary>
	public const string ShelterHandbookToggle = "ShelterHandbookToggle";

	public const string ShelterHandbookAccept = "ShelterHandbookAccept";

	public const string ShelterHandbookBack = "ShelterHandbookBack";

	public const string ShelterHandbookNextPage = "ShelterHandbookNextPage";

	public const string ShelterHandbookPreviousPage = "ShelterHandbookPreviousPage";

	public const string ShelterHandbookPinRecipe = "ShelterHandbookPinRecipe";

	public const string ShelterReloadAmmo = "ShelterReloadAmmo";

	public const string ShelterRifleZoom = "Shelter Rifle Zoom";

	public const string ShelterRifleFire = "Shelter Rifle Fire";

	public const string ShelterFastDeliveryAccept = "Shelter Fast Delivery Accept";

	public const string ShelterFastDeliveryBack = "Shelter Fast Delivery Back";

	public const string ShelterFastDeliveryNextPage = "Shelter Fast Delivery Next Page";

	public const string ShelterFastDeliveryPreviousPage = "Shelter Fast Delivery Previous Page";

	public const string ShelterFastDeliverySelect = "Shelter Fast Delivery Select";

	public const string ShelterDaySummaryAccept = "Shelter Day Summary Accept";

	public const string ShelterDaySummaryBack = "Shelter Day Summary Back";

	public const string ShelterFactionDetailsBack = "Shelter Faction Details Back";

	public const string ShelterFactionDetailsAccept = "Shelter Faction Details Accept";

	public const string ShelterFactionDetailsPreviousPage = "Shelter Faction Details Previous Page";

	public const string ShelterFactionDetailsNextPage = "Shelter Faction Details Next Page";

	public const string ShelterEarningsSummaryDetails = "Shelter Earnings Summary Details";

	public const string ShelterEarningsSummaryDetailsBack = "Shelter Earnings Summary Details Back";

	public const string ShelterWorldMapCaravanAccept = "Shelter World Map Caravan Accept";

	public const string ShelterDishesSummaryChangeTab = "Shelter Dishes Summary Change Tab";

	/// <summary>
	/// Pizza preset switching, left and right.
	/// </summary>
	public const string PizzaChangePresetLeft = "PizzaChangePresetLeft";

	public const string PizzaChangePresetRight = "PizzaChangePresetRight";

	public const string ShowRecipeDetails = "ShowRecipeDetails";

	public const string RecipeMenuJumpToFilters = "RecipeMenuJumpToFilters";

	public const string RecipeMenuRemoveFilters = "RecipeMenuRemoveFilters";

	/// <summary>
	/// Knife and spatula actions; knife rotation exists both as one action and as separate left and
	/// right actions.
	/// </summary>
	public const string KnifeRotation = "Knife Rotation";

	public const string SpatulaFlipProduct = "Spatula Flip Product";

	public const string RotateKnifeLeft = "Rotate Knife Left";

	public const string RotateKnifeRight = "Rotate Knife Right";

	/// <summary>
	/// Two generic minigame axes.
	/// </summary>
	public const string MinigameAxis1 = "MinigameAxis1";

	public const string MinigameAxis2 = "MinigameAxis2";
}
