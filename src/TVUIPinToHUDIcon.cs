/*
 * Pin toggle icons for recipes in the TV orders menu. All instances share static state: the list
 * of live icons, the recipes of regular orders, and the one recipe pinned at a time. A click while
 * the cursor hovers over an icon toggles the pin. Pinning raises PinRecipeToHUDRequested and
 * redraws every icon; unpinning resets every icon and raises UnpinRecipeFromHUDRequested. Inject
 * sets the menu and recipe after Awake has registered the icon.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using CS.GUI;
using CS.GUI.TV;

public class TVUIPinToHUDIcon : MonoBehaviour
{
    public static event Action<Recipe> PinRecipeToHUDRequested;
    public static event Action UnpinRecipeFromHUDRequested;

    /// <summary>
    /// Filled in Awake and emptied in OnDestroy, so it holds only live icons.
    /// </summary>
    private static readonly List<TVUIPinToHUDIcon> allIcons = new List<TVUIPinToHUDIcon>();
    /// <summary>
    /// Can hold the same recipe more than once; Remove drops one occurrence at a time.
    /// </summary>
    private static readonly List<Recipe> regularOrderRecipes = new List<Recipe>();
    /// <summary>
    /// Matched by ID, not by reference, in every comparison.
    /// </summary>
    private static Recipe pinnedRecipe;

    [SerializeField]
    private Sprite pinnedIcon;
    [SerializeField]
    private Sprite unpinnedIcon;
    [SerializeField]
    private RectTransform top, left, topForward;
    [SerializeField]
    private Image image;

    public bool IsHovered;

    private TVUIOrdersChoice choiceMenu;
    private Action notifyParentCallback;
    private Recipe recipe;

    private enum IconType
    {
        Unpinned,
        Pinned
    }

    public void Inject(TVUIOrdersChoice choiceMenu, Recipe recipe, bool isRegularOrder)
    {
        this.choiceMenu = choiceMenu;
        this.recipe = recipe;
        // A new icon for a recipe that is already pinned pins it again, which raises the pin event
        // again and redraws every icon.
        if (pinnedRecipe != null && pinnedRecipe.ID == recipe.ID)
        {
            Pin();
        }
        if (isRegularOrder)
        {
            regularOrderRecipes.Add(recipe);
        }
    }

    public void OnRegularOrderIconDestroy()
    {
        regularOrderRecipes.Remove(recipe);
    }

    private void Awake()
    {
        allIcons.Add(this);
    }

    private void OnDestroy()
    {
        // Unpins only when no regular order still lists this recipe's ID. A regular-order icon
        // must call OnRegularOrderIconDestroy before it is destroyed, or its own entry keeps the
        // pin.
        if (pinnedRecipe != null &&
            pinnedRecipe.ID == recipe.ID &&
            regularOrderRecipes.All(r => r.ID != recipe.ID))
        {
            Unpin();
        }

        allIcons.Remove(this);
    }

    private void Update()
    {
        // While any generic window is open, input is skipped and IsHovered keeps its last value.
        if (GUIGenericWindow.AnyWindowActive) return;

        HandleInput();
    }

    private void HandleInput()
    {
        // A joystick uses the UI accept button; otherwise left click is used.
        InputButton clickInput = Game.Input.JoystickControl ? Game.Input.UIAccept : Game.Input.LeftClick;

        // Leaving the circle clears the hover and returns before any click is read.
        if (!gameObject.activeInHierarchy || !TVUIHelper.CursorInCircle(choiceMenu, transform as RectTransform, top, left, topForward))
        {
            IsHovered = false;
            return;
        }
        else
        {
            IsHovered = true;
        }

        if (clickInput.GetButtonDown())
        {
            if (pinnedRecipe != null && pinnedRecipe.ID == recipe.ID)
            {
                Unpin();
            }
            else
            {
                Pin();
            }
        }
    }

    private void SetIcon(IconType type)
    {
        switch (type)
        {
            case IconType.Unpinned:
                {
                    image.sprite = unpinnedIcon;
                } break;
            case IconType.Pinned:
                {
                    image.sprite = pinnedIcon;
                } break;
            default:
                {
                    Debug.LogError("Unhandled switch case", this);
                } break;
        }
    }

    private void Pin()
    {
        pinnedRecipe = recipe;
        PinRecipeToHUDRequested?.Invoke(pinnedRecipe);
        foreach (var icon in allIcons)
        {
            // Compared by ID, so every icon showing the same recipe shows the pinned sprite.
            icon.SetIcon(icon.recipe.ID == pinnedRecipe.ID ? IconType.Pinned : IconType.Unpinned);
        }
    }

    private void Unpin()
    {
        foreach (var icon in allIcons)
        {
            icon.SetIcon(IconType.Unpinned);
        }
        UnpinRecipeFromHUDRequested?.Invoke();
        pinnedRecipe = null;
    }
}
