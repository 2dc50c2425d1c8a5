/*
 * Turns movables into flat lists of MovableSave and loads those lists back as fresh objects with
 * new global ids. HandleMovableSaveGetClone puts the main object first and appends its dependents:
 * stacked cakes plus decorations, a tool plus its attachment, or a form plus the cakes in its
 * slots. HandleCloneMovableSaves checks which save types are present and picks a loader. Each
 * loader clones the dependents first, then writes their new ids into the saves that refer to them
 * before those saves are cloned. CloneMovableSave changes the save object passed to it, so the
 * caller's list ends up holding the new ids.
 */
using System.Collections.Generic;
using System.Linq;
using Baking;
using Baking.Cream;
using UnityEngine;
using LanleTix;

namespace ProductsTransformation
{
    public static class MovableClonner
    {
        public static List<MovableSave> HandleMovableSaveGetClone(IMovable movable)
        {
            // Saves every cake in the stack, in the order GetWholeStackCakes returns them, before
            // any decoration. HandleLoadCakeStack treats the first CakeSave as the position
            // reference.
            if (movable is Cake cake)
            {
                var list = new List<MovableSave>();
                var decorationList = new List<MovableSave>();
                foreach (Cake c in cake.StackingComponent.GetWholeStackCakes())
                {
                    list.Add(c.SaveMovable());
                    foreach (IDecorationItem decor in c.DecorationComponent.Decorations.AttachedItemsCollection)
                    {
                        // Decorations without an ISaveable, or whose save is not a MovableSave,
                        // are skipped.
                        MovableSave attachement = MovableBackup.TryGetComponent<ISaveable>(decor.gameObject, true)?.SaveYourself() as MovableSave;
                        if (attachement != null)
                        {
                            decorationList.Add(attachement);
                        }
                    }
                }

                list.AddRange(decorationList);
                return list;

        }

            else if (movable is PastrySyringeTool syringe)
            {
                // The tool comes first and its attachment second; HandleCloneMovableSaves relies
                // on index 0 being the object placed at the spawn point.
                var list = new List<MovableSave> { syringe.SaveMovable() };
                if (syringe.CurrentAttachement != null)
                {
                    MovableSave attachement = syringe.CurrentAttachement.SaveYourself() as MovableSave;
                    if (attachement != null)
                    {
                        list.Add(attachement);
                    }
                }
                return list;
            }
            else if (movable is BakingDoughDispenser dispenser)
            {
                var list = new List<MovableSave> { dispenser.SaveMovable() };
                if (dispenser.CurrentAttachment != null)
                {
                    MovableSave attachement = dispenser.CurrentAttachment.SaveYourself() as MovableSave;
                    if (attachement != null)
                    {
                        list.Add(attachement);
                    }
                }
                return list;
            }
            else if (movable is IBakingForm form)
            {
                var list = new List<MovableSave>();
                // The form's own save is added only if it is ISaveable and yields a MovableSave.
                // Cakes in occupied slots follow it.
                if (movable is ISaveable saveable)
                {
                    MovableSave save = saveable.SaveYourself() as MovableSave;

                    if (save != null)
                    {
                        list.Add(save);
                    }
                }
                foreach (BakingFormDoughSlot pool in form.DoughSlots)
                {
                    if (pool.CurrentCake != null)
                    {
                        list.Add(pool.CurrentCake.SaveMovable());
                    }
                }

                return list;
            }
            // Any other movable becomes a one-item list, and that item is null when the movable is
            // not ISaveable.
            return new List<MovableSave> { GetMovableSaveClone(movable) };
        }

        public static void HandleCloneMovableSaves(List<MovableSave> savedObjects, SpawnPoint where)
        {
            // A form is checked before a cake because a form's list also contains CakeSaves. A
            // cake is checked before tools.
            var containsCake = savedObjects.Any(data => (data is CakeSave));
            var containsPastrySyringe = savedObjects.Any(data => (data is PastrySyringeToolSave));
            var containsCreamDispenser = savedObjects.Any(data => (data is BakingDoughDispenserSave));
            var containsForm = savedObjects.Any(data => (data is DummyBakingForm.DummyBakingFormSave || data is ContainerBakingForm.ContainerBakingFormSave));
            if (containsForm)
            {
                HandleLoadBakingForm(savedObjects, where);
            }
            else if (containsCake)
            {
                HandleLoadCakeStack(savedObjects, where);
            }
            else if (containsPastrySyringe || containsCreamDispenser)
            {
                // Clones from the end backwards, so each attachment gets its new id before the
                // tool save just before it is updated and cloned. Example: for [syringe, nozzle],
                // at i=1 the nozzle gets, say, id 57, which is stored in the syringe save; at i=0
                // the syringe is cloned at `where`.
                for (int i = savedObjects.Count - 1; i >= 0; i--)
                {
                    int attId = CloneMovableSave(savedObjects[i], i == 0 ? where : null);
                    if (i > 0)
                    {
                        if (savedObjects[i-1] is PastrySyringeToolSave pastrySyringeSave)
                        {
                            pastrySyringeSave.attachedAttachmendGlobalID = attId;
                        }
                        if (savedObjects[i - 1] is BakingDoughDispenserSave bakingDoughSave)
                        {
                            bakingDoughSave.attachedAttachmendGlobalID = attId;
                        }
                    }
                }
            }
            else if (savedObjects.Count == 1) { CloneMovableSave(savedObjects[0], where); }
        }

        /// <summary>
        /// Loads a form together with its slot cakes, updating the form save's slot ids to the
        /// cakes' new ids before the form itself is loaded.
        /// </summary>
        private static void HandleLoadBakingForm(List<MovableSave> savedObjects, SpawnPoint where)
        {
            var savedCakes = new List<CakeSave>();
            DummyBakingForm.DummyBakingFormSave dummyBakingFormSave = null;
            ContainerBakingForm.ContainerBakingFormSave containerBakingFormSave = null;
            // Only one form save is kept: the last of each kind, and a dummy form wins over a
            // container form.
            foreach (MovableSave save in savedObjects)
            {
                if (save is CakeSave cs)
                {
                    savedCakes.Add(cs);
                }
                else
                if (save is DummyBakingForm.DummyBakingFormSave dbfs)
                {
                    dummyBakingFormSave = dbfs;
                }
                else
                if (save is ContainerBakingForm.ContainerBakingFormSave cbfs)
                {
                    containerBakingFormSave = cbfs;
                }
            }

            // Cakes are cloned without a spawn point (spawnPointId 0). Each old-to-new id pair is
            // passed to the form save's slot mapping.
            foreach (CakeSave cs in savedCakes)
            {
                var oldCakeGlobalID = cs.movableId;
                var id = CloneMovableSave(cs);
                if (dummyBakingFormSave is null)
                {
                    if (containerBakingFormSave is null)
                    {
                        // With no form save, the cakes are still cloned but no slot ids are
                        // updated.
                        continue;
                    }
                    containerBakingFormSave.UpdateSlotCakeID(oldCakeGlobalID, id);
                }
                else
                {
                    dummyBakingFormSave.UpdateSlotCakeID(oldCakeGlobalID, id);
                }
            }

            if (dummyBakingFormSave is null)
            {
                if (containerBakingFormSave is null)
                {
                    return;
                }
                CloneMovableSave(containerBakingFormSave, where);
            }
            else
            {
                CloneMovableSave(dummyBakingFormSave, where);
            }
        }

        /// <summary>
        /// Clones a cake stack and its attachments, rewriting cake ids in the stack links,
        /// decorations and product parts as each cake gets its new id.
        /// </summary>
        public static void HandleLoadCakeStack(List<MovableSave> savedList, SpawnPoint where)
        {
            if (savedList.Count() == 0) { return; }

            var listCakes = new List<CakeSave>();
            var allList = new List<MovableSave>();
            var moveableDecorativeItems = new List<DecorationItemSave>();
            var productsToMoveid = new List<ProductPartSave>();
            foreach (MovableSave save in savedList)
            {
                if (save is CakeSave cs)
                {
                    listCakes.Add(cs);
                }
                else
                {
                    allList.Add(save);
                    if (save is DecorationItemSave dis)
                    {
                        moveableDecorativeItems.Add(dis);
                    }
                    else
                    if (save is ProductPartSave pp)
                    {
                        productsToMoveid.Add(pp);
                    }
                }
            }

            // The offset moves attachments from the first cake's saved position to the spawn
            // point. Example: spawn at (2,0,0) and cake at (0,0,1) give (2,0,-1).
            var offset = where.transform.position - listCakes[0].position;
            // Runs in reverse so that cake i's new id is stored in cake i-1's stackedCakeGlobalID
            // before cake i-1 is cloned. Only cake 0 is placed at the spawn point.
            for (int i = listCakes.Count - 1; i >= 0; i--)
            {
                int newId = -1;
                int oldId = listCakes[i].movableId;
                newId = CloneMovableSave(listCakes[i], i == 0 ? where : null);

                moveableDecorativeItems.ForEach(data =>
                {
                    data.SubstituteCakeId(oldId, newId, offset);
                });

                // Only product parts attached to the current cake are moved and relinked; the rest
                // wait for their own cake's pass.
                productsToMoveid.ForEach(data =>
                {
                    if (data.attachedCakeGlobalID == oldId)
                    {
                        data.attachedCakeGlobalID = newId;
                        data.position += offset;
                    }
                });

                if (i >= 1)
                {
                    CakeSave cake = listCakes[i - 1];
                    if (cake != null)
                    {
                        cake.stackedCakeGlobalID = newId;
                    }
                }
            }

            // All non-cake saves are cloned last, after every cake id has been substituted; saves
            // of other types are cloned unchanged.
            for (int i = 0; i < allList.Count; i++)
            {
                CloneMovableSave(allList[i]);
            }
        }

        /// <summary>
        /// Returns null when the movable is not ISaveable or its save is not a MovableSave.
        /// </summary>
        public static MovableSave GetMovableSaveClone(IMovable movable)
        {
            if (movable is ISaveable saveable)
            {
                MovableSave toCopy = saveable.SaveYourself() as MovableSave;

                return toCopy;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        ///  Gives the save a new global id and loads it, optionally at the given spawn point.
        /// </summary>
        /// <param name="toClone"></param>
        /// <param name="where"></param>
        /// <returns>Value which equals cloned product movable id.</returns>
        public static int CloneMovableSave(MovableSave toClone, SpawnPoint where = null)
        {
            // The id comes from the save manager's global counter and overwrites the save's old id
            // in place.
            int newMovableId = Game.SaveLoadManager.GetGlobalId();
            toClone.movableId = newMovableId;
            if (where != null)
            {
                toClone.spawnPointId = where.id;
                toClone.position = where.transform.position;
            }
            else
            {
                // Spawn point id 0 is used for saves loaded without a spawn point; they keep their
                // stored position.
                toClone.spawnPointId = 0;
            }
            toClone.AfterLoad();

            // Load handlers run after AfterLoad, only for saves that implement
            // ILoadActionsHandler.
            if (toClone is ILoadActionsHandler lActions)
            {
                lActions.HandleAfterLoadAll();
            }

            return toClone.movableId;
        }
    }
}
