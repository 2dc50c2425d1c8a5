/*
 * Saveable bemar component: it reports its save Type, produces a BemarComponentSave and loads one
 * back.
 */
using System;
using Pizza.Saves;

namespace Pizza {
    public interface IBemarComponent
    {
        Type SaveType { get; }
        BemarComponentSave SaveYourself();
        void LoadData(BemarComponentSave savedData);
    }
}
