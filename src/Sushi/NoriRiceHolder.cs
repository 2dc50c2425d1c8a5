/*
 * Tracks the rice portions placed on a nori sheet in a list that holds only one product id and no
 * more entries than the count given to Init. AddRice rejects a portion once that count is reached
 * or when its id differs from the first entry. LoadSave replaces the whole list after resetting
 * each entry's thermal areas. Clear empties both the list and the linked rice surface.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Sushi {
    public class NoriRiceHolder : MonoBehaviour {
        /// <summary>
        /// Reads index 0, so it throws on an empty list; callers check HasAnyRice first, as AddRice
        /// does.
        /// </summary>
        public int RiceId => continuousRiceAddedCollection[0].ProductId;
        public bool HasAnyRice => continuousRiceAddedCollection.Count > 0;
        /// <summary>
        /// Uses equality, so before Init the required count is 0 and an empty holder already
        /// reports enough rice, making AddRice throw.
        /// </summary>
        public bool HasEnoughRice => continuousRiceAddedCollection.Count == RequiredRiceCount;
        public int RiceBlobCount => continuousRiceAddedCollection.Count;
        
        public NoriRiceSurface RiceSurface => riceSurface;
        
        public IReadOnlyList<SushiProductData> AddedRiceCollection => continuousRiceAddedCollection;
        public int RequiredRiceCount => requiredRiceCount;

        [SerializeField] private NoriRiceSurface riceSurface;
        
        private readonly List<SushiProductData> continuousRiceAddedCollection = new List<SushiProductData>();
        private int requiredRiceCount;

        public void Init(int requiredRiceCount) {
            this.requiredRiceCount = requiredRiceCount;
        }
        
        public void AddRice(SushiProductData riceProductData) {
            if (HasEnoughRice) {
                throw new InvalidOperationException("Can't add rice because reached maximum number of rice instances inside.");
            }

            if (HasAnyRice && riceProductData.ProductId != RiceId) {
                throw new InvalidOperationException("Can't add rice because current rice id doesn't match to passed one.");
            }
            
            continuousRiceAddedCollection.Add(riceProductData);
        }

        /// <summary>
        /// Unlike AddRice, this skips the id and count checks and takes the loaded list as it is.
        /// </summary>
        public void LoadSave(List<SushiProductData> riceProductDataCollection) {
            riceProductDataCollection.ForEach(x => x.ProductPartStats.thermalGoodness.InitAllAreas());
            continuousRiceAddedCollection.Clear();
            continuousRiceAddedCollection.AddRange(riceProductDataCollection);
        }
        
        [ContextMenu(nameof(Clear))]
        public void Clear() {
            continuousRiceAddedCollection.Clear();
            riceSurface.Clear();
        }
    }
}
