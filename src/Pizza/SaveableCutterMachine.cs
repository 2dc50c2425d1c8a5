/*
 * A CutterMachine that stays registered for saving from Awake to OnDestroy and saves through the
 * base Save; it is left out of the default save.
 */
using UnityEngine;

namespace Pizza
{
    public class SaveableCutterMachine : CutterMachine, ISaveable
    {
        public bool SaveInDefaultSave => false;
        
        public int SavePriority => 0;

        public ISavePack SaveYourself()
        {
            return this.Save();
        }

        public override void Awake()
        {
            base.Awake();
            Game.SaveLoadManager.RegisterToSave(this);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Game.SaveLoadManager.UnregisterFromSave(this);
        }
    }
}
