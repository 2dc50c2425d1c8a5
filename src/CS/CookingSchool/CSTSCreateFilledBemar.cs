/*
 * Spawns a bemar from the objects factory at this object's pose, fills it with an ingredient or a
 * sauce, and attaches it to a spawn point. Sliced, grated and whole insides are added directly by
 * ID and grams. Sauce insides are first built from a sauce recipe scaled to the weight the bemar
 * can still take. The filled bemar is then placed at the spawn point's target, using its own move
 * offset and end rotation, and registered there as a movable.
 */
using System.Collections.Generic;
using UnityEngine;
using Pizza;

namespace CS.CookingSchool
{
   public  class CSTSCreateFilledBemar: MonoBehaviour, ICookSchoolTaskSetupElement
   {
      [SerializeField] private int bemarID;
      [SerializeField] private AssetBundleType bemarAssetBundleType;
      [SerializeField] private int bemarContainsID;
      [SerializeField] private BemarInsidesType bemarInsidesType;
      [SerializeField] private float bemarContainsGramsWeight;
      [SerializeField] private int bemarAttachSpawnPointID;

      [ContextMenu("Apply")]
      public void Apply()
      {
         // The factory result is cast with "as", so an asset that is not a BemarBase yields null
         // and the rest of Apply is skipped.
         var createdBemar = Game.KitchenServices.ObjectsFactory.CreateAsset(bemarID, transform.position, transform.rotation, Vector3.one, bemarAssetBundleType) as BemarBase;
         if (createdBemar != null)
         {
            // Insides types other than the four listed add nothing, so the bemar stays empty but
            // is still moved to the spawn point.
            switch (bemarInsidesType)
            {
               case BemarInsidesType.Sliced:
               case BemarInsidesType.Grated:
               case BemarInsidesType.Whole:
                  createdBemar.BemarContains.TryAddIngredient(bemarContainsID, bemarContainsGramsWeight, bemarInsidesType, BemarContainsComponent.AddType.FromTutorial);
                  break;
               case BemarInsidesType.Sauce:
                  var stats = CreateSauce(createdBemar);
                  createdBemar.BemarContains.TryAddIngredient(bemarContainsID, CreateSauce(createdBemar), stats.Quantity, bemarInsidesType, BemarContainsComponent.AddType.FromTutorial);
                  break;
               default:
                  break;
            }
            MoveBemarToSpawnPoint(createdBemar);
         }
      }

      private void MoveBemarToSpawnPoint(BemarBase createdBemar)
      {
         // If the tool with this ID is not found or is not a SpawnPoint, the bemar stays at this
         // object's position and is not registered.
         var attachSpawnPoint = Game.KitchenServices.Tools.GetNonZeroTool(bemarAttachSpawnPointID, false) as SpawnPoint;
         if (createdBemar != null && attachSpawnPoint != null)
         {
            var moveOffset = createdBemar.MoveOffset(attachSpawnPoint);
            var moveRotation = createdBemar.GetMoveEndRotation(attachSpawnPoint);

            var whereTo = attachSpawnPoint.WhereTo;
            // The offset is rotated into the target's frame: a target turned 90° around Y turns an
            // offset of (0, 0, 1) into (1, 0, 0) before it is added to the target position.
            var newPostition = whereTo.position + whereTo.rotation * moveOffset;
            createdBemar.transform.position = newPostition;
            createdBemar.transform.rotation = moveRotation;

            attachSpawnPoint.RegisterMovable(createdBemar, false, false, false, false);
         }
      }

      private PizzaSauceStats CreateSauce(BemarBase bemarBase)
      {
         // Caps the sauce weight at the room left in the bemar: with 500 g configured and 300 g of
         // room, 300 g is used.
         float sauceWeightCanTake = UnityEngine.Mathf.Min(bemarContainsGramsWeight, bemarBase.BemarContains.GramsWeightCanTake);

         var ingredientsAsDict = Game.Configurations.Pizza.Recipes.GetRecipe(bemarContainsID, PizzaRecipeType.SauceRecipe).GetIngredients();
         // The keys are copied into a new list so the dictionary can be written while looping.
         // Each recipe amount is multiplied by the capped weight, so an amount of 0.4 at 300 g
         // becomes 120.
         foreach (var ingredient in new List<int>(ingredientsAsDict.Keys))
            ingredientsAsDict[ingredient] *= sauceWeightCanTake;

         return PizzaHelpers.CreateSauce(ingredientsAsDict, out var _, false, true);
      }
   }
}
