/*
 * Tracks damage to two groups of light switches through a static two-flag array that every
 * instance shares. A PowerDestructionBox calls Set for its group, which breaks that group's
 * switches, shows its smoke object and sets the flag. Condition, repair time and price are all
 * derived from those flags. Setting Condition to 1 repairs and clears both flags, and clearing
 * Broken switches off every switch in both groups. The save pack carries the flag array, and
 * AfterLoad puts it back as the static array.
 */
using System.Collections.Generic;
using UnityEngine;

public class PowerDestruction : MonoBehaviour
{
    private bool broken;

    public int IdentifcationNumber = 3000;

    /// <summary>
    /// Index 0 is GroupOne and index 1 is GroupTwo; being static, the array is saved and restored
    /// as one shared value.
    /// </summary>
    public static bool[] groupIsDestroyed = new bool[2];

    public const int Price = 20;
    private float repairTimePerBox = 2f;

    public GameObject[] Smoking;

    public LightSwitch[] GroupOne;
    public LightSwitch[] GroupTwo;

    public Transform IconPlace;

    #region IDestructible

    public bool Broken
    {
        get { return broken; }
        set
        {
            broken = value;

            if (!broken)
            {
                foreach (var t in GroupOne)
                {
                    t.Sw_OnSwitchOff();
                }

                foreach (var t in GroupTwo)
                {
                    t.Sw_OnSwitchOff();
                }
            }
        }
    }

    public int BreakableID => IdentifcationNumber;

    public bool Breakable => true;

    public bool Empty => true;

    public float Condition
    {
        get
        {
            // Each intact group adds 1/Length: none destroyed gives 1, one destroyed gives 0.5,
            // both give 0.
            float value = 0;
            foreach (bool b in groupIsDestroyed)
            {
                if (!b)
                    value += 1f / groupIsDestroyed.Length;
            }

            return value;
        }
        set
        {
            // Only exactly 1 has an effect; any other value leaves the flags unchanged.
            if (value == 1)
            {
                DestructionRepair.Me.Repair(BreakableID);

                for (var index = 0; index < groupIsDestroyed.Length; index++)
                {
                    groupIsDestroyed[index] = false;
                }
            }
        }
    }

    public bool DuringRepairSelf { get; set; }

    public bool DuringRepair
    {
        get { return DuringRepairSelf; }
    }

    public bool Disabled { get; set; }

    public Transform DefaultIconHinge
    {
        get => IconPlace;
    }

    public Transform RepairIconHinge
    {
        get => IconPlace;
    }

    public Transform RepairIconPosition { get; set; }

    #endregion

    public static PowerDestruction Me
    {
        get
        {
            // Searches the scene while the static field set in Awake is null, logging an error and
            // returning null when no instance exists.
            if (me == null)
            {
                PowerDestruction me = FindObjectOfType<PowerDestruction>();
                if (me == null)
                {
                    Debug.LogError("Power Destruction doesn't exist");
                    return null;
                }

                return me;
            }

            return me;
        }
    }

    public float GetTimeToRepair()
    {
        // With both groups down, time and price double: 4 seconds and 40 instead of 2 and 20.
        if (groupIsDestroyed[0] && groupIsDestroyed[1])
            return repairTimePerBox * 2;

        return repairTimePerBox;
    }

    public float GetRepairPrice()
    {
        if (groupIsDestroyed[0] && groupIsDestroyed[1])
            return Price * 2;

        return Price;
    }

    static PowerDestruction me;

    void Awake()
    {
        me = this;
    }

    public void Set(bool isDestruction, int idGroup)
    {
        // isDestruction is not read. Groups 0 and 1 break their switches; idGroup also indexes
        // Smoking and groupIsDestroyed, so it must be a valid index for both.
        switch (idGroup)
        {
            case 0:
                foreach (var t in GroupOne)
                {
                    t.Broke();
                }

                break;
            case 1:
                foreach (var t in GroupTwo)
                {
                    t.Broke();
                }

                break;
        }

        Smoking[idGroup].SetActive(true);
        groupIsDestroyed[idGroup] = true;
    }

    public void Destruct(int which)
    {
        Set(true, which);

        // Destruct also sets broken, which Set alone does not.
        broken = true;
    }

    #region ISaveable

    public ISavePack SaveYourself()
    {
        // The pack holds the static array itself, not a copy.
        return new PowerDestructionSave
        {
            groupIsDestroyed = groupIsDestroyed
        };
    }

    public class PowerDestructionSave : ISavePack
    {
        public bool[] groupIsDestroyed = new bool[2];

        public void AfterLoad()
        {
            // Replaces the static array with the loaded one; switches and smoke objects are not
            // touched here.
            PowerDestruction.groupIsDestroyed = groupIsDestroyed;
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

    #endregion
}
