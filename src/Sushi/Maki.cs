/*
 * Represents a rolled sushi part that carries rice data next to its attached products, shows
 * filling meshes at both ends, and is saved through MakiSave. On Start it places two filling
 * elements at the x extremes of its local bounds and colors them from the attached products. A
 * left click while holding the knife and owned by a rolling mat is passed to the mat. After a
 * knife cut, the new piece copies the source's attached and rice products, scaled by its share of
 * the quantity. MakiSave stores the rice ratio and products and gives them back through
 * SetRiceData after loading.
 */
using System.Collections.Generic;
using System.Linq;
using Configuration;
using UnityEngine;

namespace Sushi
{
    public class Maki : SushiProductPart
    {
        public List<SushiProductData> RiceProducts { get; private set; } = new List<SushiProductData>();
        
        public float RiceSpreadRatio { get; private set; }

        private SushiMakiConfiguration Config => Game.Configurations.Sushi.SushiMaki;

        [SerializeField]
        private List<MakiFilling> makiFillings;
        [SerializeField]
        private MakiFilling fillMeshPrefab;
        [SerializeField]
        private Transform fillingParent;

        /// <summary>
        /// Keeps the passed list object itself, so later changes by the caller show up here.
        /// </summary>
        public void SetRiceData(List<SushiProductData> riceProductPartStats, float riceSpreadRatio)
        {
            RiceProducts = riceProductPartStats;
            RiceSpreadRatio = riceSpreadRatio;
        }

        public override ISavePack SaveYourself()
        {
            return new MakiSave().Set(this);
        }

        /// <summary>
        /// On grid spawn points a roll that is not wide enough is turned 90° around z. With bounds
        /// 2 wide and 4 high the ratio is 0.5, which is turned if the configured threshold is 0.5
        /// or more.
        /// </summary>
        public override Quaternion GetMoveEndRotation(SpawnPoint spawnPoint)
        {
            Vector3 rotation = Vector3.zero;
            Bounds bounds = LocalSpaceBounds;
            if (spawnPoint is Spawnpoints.GridPositionsSpawnPoint)
            {
                float ratio = bounds.size.x / bounds.size.y;
                float threshold = Config.XYRatioThreshold;
                if (ratio <= threshold)
                {
                    rotation = new Vector3(0, 0, 90);
                }
            }

            // The extra rotation is multiplied on the right, so it turns the part in the frame of
            // the base rotation.
            return base.GetMoveEndRotation(spawnPoint) * Quaternion.Euler(rotation);
        }

        protected override void Start()
        {
            base.Start();
            PrepareFillingElements();
        }

        public override void OnLeftClick()
        {
            if (CanStartCutting(out RollingMat rollingMat))
            {
                rollingMat.OnLeftClick();
            }
            else
            {
                base.OnLeftClick();
            }
        }
        
        /// <summary>
        /// The out value is set even when the result is false, and it is null whenever the owner is
        /// not a RollingMat.
        /// </summary>
        public bool CanStartCutting(out RollingMat rollingMat)
        {
            rollingMat = Owner as RollingMat;
            return Player.Me.ActiveMovable is KnifeBetter && rollingMat != null;
        }

        protected override void OnAfterKnifeCut(ProductPart cutSourcePart)
        {
            base.OnAfterKnifeCut(cutSourcePart);
            // The cut source must be a Maki; any other part makes this cast throw.
            Maki sourceCutMaki = (Maki) cutSourcePart;
            
            // Each copied product is scaled by this piece's share of the source. With this piece
            // at 3 and the source at 12, every clone gets 0.25.
            float productQuantityRatio = stats.quantity / cutSourcePart.stats.quantity;
            foreach (SushiProductData attachedProduct in sourceCutMaki.AttachedProducts)
            {
                AddAttachedProduct(attachedProduct.Clone(productQuantityRatio));
            }
            
            // Rice clones are appended to whatever RiceProducts already holds rather than
            // replacing it.
            RiceSpreadRatio = sourceCutMaki.RiceSpreadRatio;
            foreach (SushiProductData riceProduct in sourceCutMaki.RiceProducts)
            {
                RiceProducts.Add(riceProduct.Clone(productQuantityRatio));
            }

            // Leaves this object's MeshRenderer as the only renderer the physics controller
            // tracks.
            physicsController.Renderers.Clear();
            physicsController.Renderers.Add(GetComponent<MeshRenderer>());
        }

        /// <summary>
        /// Builds the two end points at the minimum and maximum x of the local bounds, with y and z
        /// at 0. Existing fillings are reused and missing ones are instantiated from the prefab
        /// under fillingParent. The second filling gets an extra 180° around y, so the two face
        /// opposite ways.
        /// </summary>
        private void PrepareFillingElements()
        {
            Bounds bounds = LocalSpaceBounds;
            Vector3[] holePositions = new Vector3[2];
            holePositions[0] = new Vector3(bounds.min.x, 0);
            holePositions[1] = new Vector3(bounds.max.x, 0);

            for (int i = 0; i < holePositions.Length; i++)
            {
                if (makiFillings.Count <= i)
                {
                    MakiFilling newFilling = Instantiate(fillMeshPrefab, fillingParent);
                    makiFillings.Add(newFilling);
                }

                makiFillings[i].transform.localPosition = holePositions[i];
                makiFillings[i].transform.localRotation = Quaternion.Euler(0, i * 180, 90);
            }

            SetFillingMaterials();
        }

        /// <summary>
        /// Takes every fourth attached product (indices 0, 4, 8, 12), giving at most four
        /// materials. With 6 attached products, indices 0 and 4 are used and index 8 stops the
        /// loop, giving two materials. The same list goes to every filling.
        /// </summary>
        public void SetFillingMaterials()
        {
            int materialCountPerElement = 4;
            List<Material> fillingsMaterials = new List<Material>();

            for (int i = 0; i < materialCountPerElement; i++)
            {
                if (i * materialCountPerElement >= AttachedProducts.Count)
                {
                    break;  // no more set data
                }

                Material fillingMat = Config.FindMakiPartialFillingMaterial(AttachedProducts[i * materialCountPerElement].ProductPartStats.productID);
                fillingsMaterials.Add(fillingMat);
            }

            foreach (MakiFilling makiFilling in makiFillings)
            {
                makiFilling.UpdateRenderersMaterials(fillingsMaterials);
            }
        }
    }

    public class MakiFilling : MonoBehaviour
    {
        [SerializeField]
        private List<MeshRenderer> meshRenderers;

        /// <summary>
        /// Renderer i gets material i. Renderers beyond the material count keep their current
        /// material, and extra materials are ignored. Setting Renderer.material gives that renderer
        /// its own material instance.
        /// </summary>
        public void UpdateRenderersMaterials(List<Material> materials)
        {
            for (int i = 0; i < meshRenderers.Count; i++)
            {
                if (i < materials.Count)
                {
                    meshRenderers[i].material = materials[i];
                }
            }
        }
    }

    public class MakiSave : SushiProductPartSave
    {
        public float riceSpreadRatio;
        public List<SushiProductData> riceProducts;

        public override MovableSave Set(IMovable movable)
        {
            base.Set(movable);
            
            Maki maki = (Maki) movable;
            riceSpreadRatio = maki.RiceSpreadRatio;
            // Stores the maki's list itself, not a copy.
            riceProducts = maki.RiceProducts;

            return this;
        }

        public override IMovable AfterLoadMovable()
        {
            // The base restores the movable first; the rice data is applied after, and the cast
            // requires that movable to be a Maki.
            IMovable movable = base.AfterLoadMovable();
            ((Maki) movable).SetRiceData(riceProducts, riceSpreadRatio);
            
            return movable;
        }
    }
}
