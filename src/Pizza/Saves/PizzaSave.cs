/*
 * Save data for a pizza. Set records the dough type, volume, dough stats, pizza peel attachment,
 * each component's save, and a JPG of the height map render texture stored as binary data. When
 * loading, DeserializeBinary decodes the JPG into HeightMap. AfterLoadMovable then creates the
 * pizza, restores its id and applies this save, and HandleAfterLoadAll lets the components finish
 * loading and puts the pizza back on its peel.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using LanleTix;


namespace Pizza.Saves
{
    [System.Serializable]
    public class PizzaSave : DummySave, ILoadActionsHandler
    {
        /// <summary>
        /// Set appends to this list without clearing it first.
        /// </summary>
        public List<PizzaComponentSave> savedComponents = new List<PizzaComponentSave>();
        
        [System.Serializable]
        public class PizzaBinarySave : MovableSave.BinarySave
        {
            public byte[] HeightMapData;
        }

        private PizzaBase CreatedPizzaInstance;
        public int VolumeLevel;
        public string DoughType;
        [System.NonSerialized] // Serialized as byte array
        public Texture2D HeightMap;
        /// <summary>
        /// Used only as the starting size for the decoded texture, because LoadImage resizes the
        /// texture to the image.
        /// </summary>
        public int TextureSize;
        public PizzaDoughStats PizzaDoughStats;
        public int attachedPizzaPizzaPeelID;
        public bool IsAttachedToPizzaPeel;

        public override MovableSave Set(IMovable movable)
        {
            var save = base.Set(movable);
            var pb = movable as PizzaBase;
            DoughType = pb.DoughType;
            VolumeLevel = pb.VolumeLevel;
            PizzaDoughStats = pb.PizzaDoughStats;
            // The peel is found through the spawn point's parents; if none is found, both peel
            // fields stay unset.
            if (movable.OwnerSpawnPoint is PizzaPeelPizzaSpawnpoint)
            {
                var pizzaPeel = movable.OwnerSpawnPoint.GetComponentInParent<PizzaPeel>();
                if (pizzaPeel != null)
                {
                    IsAttachedToPizzaPeel = true;
                    attachedPizzaPizzaPeelID = pizzaPeel.GlobalId;
                }
            }

            
            foreach (var component in pb.Components)
            {
                savedComponents.Add(component.Save());
            }

            SetBinaryData(pb);
            return save;
        }

        public override void DeserializeBinary(Dictionary<int, byte[]> data)
        {
            if (data.TryGetValue(movableId, out var bytes))
            {
                binarySave = Utils.ByteArrayToObject<PizzaBinarySave>(bytes);
                if (((PizzaBinarySave)binarySave).HeightMapData != null && ((PizzaSave.PizzaBinarySave)this.binarySave).HeightMapData.Length != 0)
                {
                    HeightMap = new Texture2D(TextureSize, TextureSize);
                    ImageConversion.LoadImage(HeightMap, ((PizzaSave.PizzaBinarySave)this.binarySave).HeightMapData);
                }

                if (HeightMap != null)
                {
                    // Decoded maps that are 8 pixels or smaller on either side are discarded; for
                    // example, an 8×512 image becomes null.
                    if (HeightMap.width <= 8 || HeightMap.height <= 8)
                    {
                        GameObject.Destroy(HeightMap);
                        HeightMap = null;
                    }
                }
            }
        }

        /// <summary>
        /// Set in AfterLoadMovable and read in HandleAfterLoadAll, so AfterLoadMovable has to run
        /// first.
        /// </summary>
        private PizzaBase createdPizzaInstance;
        public override IMovable AfterLoadMovable()
        {
            createdPizzaInstance = (PizzaBase) base.AfterLoadMovable();
            // The saved id is taken before the components are applied, so the toppings they add
            // back are attached to it.
            createdPizzaInstance.GlobalId = movableId;
            createdPizzaInstance.ApplySave(this);
            return createdPizzaInstance;
        }

        /// <summary>
        /// If the peel lookup fails or returns something other than a PizzaPeel, the pizza stays
        /// where it was loaded.
        /// </summary>
        public void HandleAfterLoadAll()
        {
            foreach (var savedComponent in savedComponents)
            {
                savedComponent.HandleAfterLoadAll();
            }

            if (IsAttachedToPizzaPeel)
            {
                var pizzaPeelTool = Game.KitchenServices.Tools.GetMovableTool(attachedPizzaPizzaPeelID);
                if (pizzaPeelTool != null)
                {
                    if (pizzaPeelTool is PizzaPeel pizzaPeel)
                    {
                        // After the pickup, the callback attaches the pizza to the peel and turns
                        // its colliders off.
                        pizzaPeel.PickUpPizzaNoAnimation(createdPizzaInstance, () =>
                        {
                            pizzaPeel.AttachPizzaToPeel(createdPizzaInstance);
                            createdPizzaInstance.ToggleColliders(false);
                        });
                    }
                }
            }
        }

        private void SetBinaryData(PizzaBase pizza)
        {
            var binary = new PizzaBinarySave();
            if (pizza.HeightMapRT != null)
            {
                // The texture is converted only so it can be encoded, then destroyed at once; JPG
                // quality 90 means the reloaded map is lossy.
                var texture = pizza.HeightMapRT.ConvertRenderTextureToTexture2D(TextureFormat.ARGB32, true);
                var jpgData = ImageConversion.EncodeToJPG(texture, 90);
                GameObject.Destroy(texture);
                binary.HeightMapData = jpgData;
            }

            base.binarySave = binary;
        }
    }
}
