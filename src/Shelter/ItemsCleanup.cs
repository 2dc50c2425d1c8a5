/*
 * Coroutine that destroys every clickable object outside the configured outdoor bounds, skipping
 * rifles, launchers and spawn points. It yields one frame after each destruction to spread the
 * work.
 */
using System.Collections;
using LanleTix;

namespace Shelter
{
    public class ItemsCleanup : TemporalSingleton<ItemsCleanup>
    {
        public IEnumerator DestroyItemsOutsideOfBounds()
        {
            var clickables = FindObjectsOfType<Clickable>();

            // Walks the array from the end, skipping entries that IsNull reports, since objects
            // can be destroyed between the yielded frames.
            for (var i = clickables.Length - 1; i >= 0; i--)
            {
                if (clickables[i].IsNull()) continue;
                
                if (clickables[i] is Rifle || clickables[i] is ObjectsLauncherController || clickables[i] is SpawnPoint) continue;

                if (Game.Configurations.Shelter.Outdoors.IsInsideBounds(clickables[i].transform.position)) continue;

                Destroy(clickables[i].gameObject);
                yield return null;
            }
        }
    }
}
