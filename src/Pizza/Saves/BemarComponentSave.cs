/*
 * Abstract base for serialized snapshots of one Bemar component's state.
 */
using System;
using UnityEngine;

namespace Pizza.Saves
{
    [Serializable]
    public abstract class BemarComponentSave
    {
        public abstract BemarComponentSave Set(IBemarComponent component);
    }
}
