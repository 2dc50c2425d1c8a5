/*
 * Core contract for a product placed on a pizza. It covers ids and variant, attachment to a pizza
 * by integer id, movement, weight in grams, heat and thermal goodness, height-map displacement
 * data, renderer and collider access, saving, and copying state after a combine.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using HeightMapMeshDisplacement;

namespace Pizza {
    public interface IPizzaDecorationProduct {
        int ProductID { get; }
        string VariantName { get; }
        int GlobalID { get; }
        int PizzaIDAttachedTo { get; }
        bool IsMoving { get; }
        float GramsQuantity { get; }
        ThermalGoodness ThermalGoodness { get; set; }
        MeshHeightMapDisplacementData CurrentMeshHeightMapDisplacementData { get; set; }
        PizzaDecorationProductType ProductType { get; }
        GameObject ProductGameObject { get; }
        Collider MainCollider { get; }
        MeshRenderer MainMeshRenderer { get; }
        bool MainMeshRendererEnabled { get; }
        List<Collider> AllColliders { get; }

        void SetAttachedToPizza(int pizzaID);
        /// <summary>
        /// TakeHeat takes a goodness type and a heat amount; GetThermalGoodness reads the result
        /// back for one goodness type.
        /// </summary>
        void TakeHeat(GoodnesType goodnessType, float heat);
        float GetThermalGoodness(GoodnesType goodnessType);
        void StopMoving();
        /// <summary>
        /// The returned save can rebuild a product through
        /// IPizzaDecorationProductSave.CreateInstance.
        /// </summary>
        IPizzaDecorationProductSave CreateSaveData();
        /// <summary>
        /// The event's parameter types match those of TakeHeat: a goodness type and a float.
        /// </summary>
        event Action<GoodnesType, float> HeatTaken;
        void SetAfterCombine(IPizzaDecorationProduct origin);
    }
}
