/*
 * Clickable kitchen stack that hands out a product, container or dummy on left click and takes
 * back empty containers that match it. countOfPutoff counts returned containers: each return adds
 * one, and while it is above zero a container pickup is free and uses one up. Cost feeds the hover
 * window, and StackSave stores the counter per stack ID for reloading.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CS.GUI;
using DarkTonic.MasterAudio;
using UnityEngine;

public class Stack : SpawnPoint, ICost
{
    [SerializeField]
    private string customPickSound = "PlateOnTable";
    
    public int idToCreate;
    public int countOfPutoff;
    
    [SerializeField] internal StackType type;

    /// <summary>
    /// Wyznaczenie kostu do wyswietlenia okienka hovera
    /// </summary>
    public float Cost
    {
        // Product and Tool stacks cost 0, Tool through the default branch.
        get
        {
            switch (type)
            {
                case StackType.Product:
                    return 0;
                case StackType.Container:
                    return Game.Configurations.Common.Prices.GetPrice(idToCreate, AssetBundleType.CONTAINERS);
                case StackType.Dummy:
                    return Game.Configurations.Common.Prices.GetPrice(idToCreate, AssetBundleType.DUMMY);
                default:
                    return 0;
            }
        }
    }

    public static event Action<Clickable> OnBuy;

    public override void OnLeftClick()
    {
        // Every pickup requires the player's hands to be empty.
        if (Player.Me.ActiveMovable == null)
        {
            if (type == StackType.Container && Player.Me.HasAbilityForSchool(PlayerActionAbility.BuyContainers))
            {
                bool didGetPayment;
                
                // Example: after two returns the counter is 2, so the next two pickups are free
                // and the third is paid.
                if (countOfPutoff > 0)
                {
                    didGetPayment = false;
                    countOfPutoff--;
                }
                else
                {
                    didGetPayment = true;
                }

                Container container = Game.KitchenServices.ObjectsFactory.CreateContainer(idToCreate, this, false, didGetPayment, false);
                ActionsManager.Me.Pick(container);
                
                MasterAudio.PlaySound3DAtTransform(customPickSound, transform);

                // OnBuy fires only for a created container. When none came back, the pick lock on
                // ActionsManager is cleared instead.
                if (OnBuy != null && container != null)
                {
                    OnBuy.Invoke(container);
                }
                else if(container == null)
                {
                    ActionsManager.Me.PickIsLocked = false;
                }
            }
            else if (type == StackType.Product)
            {
                // Product stacks need no school ability and call no Pick here.
                Product product = ProductsManager.Me.CreateProduct(idToCreate, this, true);
                if (OnBuy != null)
                {
                    OnBuy.Invoke(product);
                }
            }
            else if (type == StackType.Dummy)
            {
                DummyMovable dummyMovable = Game.KitchenServices.ObjectsFactory.CreateDummy(idToCreate, this, false, true);
                ActionsManager.Me.Pick(dummyMovable);
            }
        }
        else if (Player.Me.ActiveContainer != null && Player.Me.ActiveContainer.movables.Count == 0 && type == StackType.Container && Player.Me.ActiveContainer.id == idToCreate)
        {
            
            // The held movable is captured before Drop, so the callback removes that very object,
            // counts the return and reports the container to PlateCounter.
            var movable = Player.Me.ActiveMovable;
            ActionsManager.Me.Drop(this, () =>
            {
                ActionsManager.Me.Remove(movable);
                countOfPutoff++;
                MasterAudio.PlaySound3DAtTransform(customPickSound, transform);
                PlateCounter.Me.ReportDestroy(movable as Container);
            });
        }
    }
    
    /// <summary>
    /// The caller's lookForRange is ignored and true is always passed on. Hover start sets the flag
    /// and starts DisplayOnHover; hover end only clears the flag.
    /// </summary>
    public override void OnHover(bool over, bool beforeClick, bool lookForRange = true)
    {
        base.OnHover(over, beforeClick, true);

        if (over)
        {
            shouldDisplayOnHover = true;
            StartCoroutine(DisplayOnHover(default));
        }
        else
        {
            shouldDisplayOnHover = false;
        }
    }

    /// <summary>
    /// Hands this stack to the kitchen hover window.
    /// </summary>
    protected override void sendInfoToHoverWindow()
    {
        base.sendInfoToHoverWindow();
        
        GUIKitchen.Me.hoverWindow.Show(this);
    }

    #region Save
    public class StackSave : ISavePack
    {
        public int id;
        public int countOfPutoff;

        public void AfterLoad()
        {
            // Restores the counter onto the first loaded Stack whose idToCreate matches the saved
            // ID.
            UnityEngine.Object.FindObjectsOfType<Stack>().ToList().Find(st => st.idToCreate == id).countOfPutoff = countOfPutoff;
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

    /// <summary>
    /// Packs this stack's ID and its return counter.
    /// </summary>
    public ISavePack SaveYourself()
    {
        return new StackSave { id = idToCreate, countOfPutoff = countOfPutoff };
    }
    #endregion
    
    #region Debug Functions

    public override void Update()
    {
        base.Update();

        // Shows the left-click hint that fits the stack type while it is hovered with empty hands.
        // Tool stacks show nothing.
        if (IsHovered && Player.Me.ActiveMovable == null)
        {
            switch (type)
            {
                case StackType.Product:
                    Game.Input.LeftClick.GetButtonDown(true, "tut_buyprod");
                    break;
                case StackType.Container:
                    Game.Input.LeftClick.GetButtonDown(true, "tut_buycon");
                    break;
                case StackType.Tool:
                    break;
                case StackType.Dummy:
                    Game.Input.LeftClick.ShowUIHint("tut_pickup");
                    break;
            }
        }
    }
    #endregion

    internal enum StackType
    {
        Product = 0,
        Container = 1,
        Tool = 2,
        Dummy = 3,
    }
}
