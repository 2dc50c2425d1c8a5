/*
 * Spawns and removes cardboard enemies at random points inside a polygon marked by edge
 * transforms, with timings taken from a CardboardsData asset. Awake computes the polygon's x/z
 * bounds and subscribes to the checkout events. Start waits until a recipe is ready, gathers the
 * recipe's throwable products, then runs the spawning coroutine. Spawning places three opening
 * cardboards, then adds more at random intervals up to a cap, while a disappearing coroutine
 * dissolves them one at a time. When none are left, a shutdown coroutine waits before removal
 * resumes, and both checkout events stop all of this component's coroutines.
 */
using CS.GUI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CS.Gallarix
{
   public class CardboardsSpawner : MonoBehaviour
   {
      [SerializeField] private CardboardsData cardboardData = null;
      [SerializeField] private GameObject prefabToSpawn = null;
      /// <summary>
      /// Polygon vertices in order. Consecutive entries, plus the last back to the first, form the
      /// edges, and only x and z are used by the inside test.
      /// </summary>
      [SerializeField] private List<Transform> spawnAreaEdges = new List<Transform>();
      [SerializeField] private float minCardboardDistance = 0.2f;

      /// <summary>
      /// Builds a new list of world positions on each access.
      /// </summary>
      private List<Vector3> spawnAreaEdgesPositions => spawnAreaEdges.Select(edge => edge.position).ToList();
      /// <summary>
      /// Midpoint of the bounds, with y always 0 because only the x and z bounds are set. With x
      /// from -2 to 4, the centre x is 1.
      /// </summary>
      private Vector3 AreaCentre => new Vector3((spawnMaximum.x + spawnMinimum.x) / 2, (spawnMaximum.y + spawnMinimum.y) / 2, (spawnMaximum.z + spawnMinimum.z) / 2);
      /// <summary>
      /// Half the extent of the bounds on each axis: x from -2 to 4 gives 3.
      /// </summary>
      private Vector3 AreaSquareSize => new Vector3((spawnMaximum.x - spawnMinimum.x) / 2, (spawnMaximum.y - spawnMinimum.y) / 2, (spawnMaximum.z - spawnMinimum.z) / 2);

      /// <summary>
      /// Live cardboards. An entry is removed only when its dissolve-out callback runs.
      /// </summary>
      private List<CardboardBehaviour> cardboards = new List<CardboardBehaviour>();

      private Vector3 spawnMinimum = Vector3.zero;
      private Vector3 spawnMaximum = Vector3.zero;

      /// <summary>
      /// Product IDs handed to each spawned cardboard; Start fills this list only when it is still
      /// empty.
      /// </summary>
      private List<int> availableProductsToThrow = new List<int>();

      private Coroutine cardboardsSpawningCoroutine = null;
      private Coroutine shutDownCoroutine = null;
      private Coroutine cardboardsDisappearingCoroutine = null;

      private IEnumerator Start()
      {
         // Polls each frame until a recipe is set, no leaderboard countdown is running and no
         // generic window is open.
         while (LeaderboardsManager.Me.CurrentRecipe == null || (LeaderboardsUI.Me && LeaderboardsUI.Me.IsDuringCountdown) || GUIGenericWindow.AnyWindowActive)
            yield return null;

         if (availableProductsToThrow.Count == 0)
         {
            foreach (var productID in LeaderboardsManager.Me.CurrentRecipe.GetRecipeNeededProducts(true))
            {
               // Keeps a needed product only if its product group exists and its type counts as a
               // product.
               var group = Game.Configurations.Common.Products.AllProducts.FirstOrDefault(group => group.id == productID);
               if (group != null && group.type.IsProduct()) availableProductsToThrow.Add(productID);
            }
         }
         cardboardsSpawningCoroutine = StartCoroutine(SpawningCoroutine());
      }

      private void StartDisappearingCoroutine()
      {
         // Prevents a second disappearing loop from starting while one is recorded.
         if (cardboardsDisappearingCoroutine == null)
            cardboardsDisappearingCoroutine = StartCoroutine(DisappearingCoroutine());
      }

      private void StopDisappearingCoroutine()
      {
         if (cardboardsDisappearingCoroutine != null)
         {
            StopCoroutine(cardboardsDisappearingCoroutine);
            cardboardsDisappearingCoroutine = null;
         }
      }

      private IEnumerator ShutDownCoroutine()
      {
         bool shutdown = true;
         float shutdownTime = 0f;
         while (shutdown)
         {
            yield return null;
            shutdownTime += Time.deltaTime;

            // Ends when the spawner is full again or the cooldown has passed: with a 3 s cooldown
            // and no new spawns, removal resumes after about 3 s.
            if (cardboards.Count == cardboardData.maxEnemiesSpawned || shutdownTime >= cardboardData.enemyDisappearingCooldownTime)
               shutdown = false;
         }

         // Goes through the guarded starter, so removal restarts only if no disappearing loop is
         // recorded.
         StartDisappearingCoroutine();
         shutDownCoroutine = null;
      }

      private IEnumerator DisappearingCoroutine()
      {
         while (true)
         {
            // After a random pause between the min and max disappear times, removes the
            // earliest-added cardboard still listed, and repeats until stopped.
            yield return new WaitForSeconds(UnityEngine.Random.Range(cardboardData.enemyMinDisappearTime, cardboardData.enemyMaxDisappearTime));

            DestroyCardboard();
         }
      }

      private IEnumerator SpawningCoroutine()
      {
         // The three opening delays are absolute times from the start: with 2, 5 and 4 s the waits
         // are 2, 3 and 0 s, the last one clamped by Mathf.Max.
         yield return new WaitForSeconds(cardboardData.firstEnemyTimeDelay);
         SpawnCardboard();
         // Removal begins right after the first spawn. This loop is started directly, without the
         // guard in StartDisappearingCoroutine.
         cardboardsDisappearingCoroutine = StartCoroutine(DisappearingCoroutine());
         yield return new WaitForSeconds(Mathf.Max(0f, cardboardData.secondEnemyTimeDelay - cardboardData.firstEnemyTimeDelay));
         SpawnCardboard();
         yield return new WaitForSeconds(Mathf.Max(0f, cardboardData.thirdEnemyTimeDelay - cardboardData.secondEnemyTimeDelay));
         SpawnCardboard();

         while (true)
         {
            // Random pause between the min and max spawn delays before each spawn attempt; once
            // the cap is reached, the attempt spawns nothing.
            yield return new WaitForSeconds(UnityEngine.Random.Range(cardboardData.enemyMinSpawnDelay, cardboardData.enemyMaxSpawnDelay));

            if (cardboards.Count < cardboardData.maxEnemiesSpawned)
            {
               SpawnCardboard();
               // On reaching the cap, spawning waits frame by frame until removals bring the count
               // down to enemyDisappearingMinEnemiesCondition or fewer. With a cap of 5 and a
               // condition of 2, three cardboards must leave the list first.
               if (cardboards.Count == cardboardData.maxEnemiesSpawned)
                  while (cardboards.Count > cardboardData.enemyDisappearingMinEnemiesCondition)
                     yield return null;
            }
         }
      }

      private void OnDestroy()
      {
         // Stops every coroutine of this component and clears the stored spawning and disappearing
         // handles.
         StopAllCoroutines();
         cardboardsSpawningCoroutine = null;
         cardboardsDisappearingCoroutine = null;

         // The static events hold a delegate to this instance, so they are unsubscribed here to
         // stop calls into a destroyed object.
         CheckoutStand.OnBringOutOrder -= HandleOnBringOutOrder;
         CheckoutStand.OnEmptyPlate -= HandleOnEmptyPlate;
      }

      private void Awake()
      {
         // The bounds are computed once here, so moving the edge transforms later does not change
         // the sampling box.
         DetectMinMax();

         CheckoutStand.OnBringOutOrder += HandleOnBringOutOrder;
         CheckoutStand.OnEmptyPlate += HandleOnEmptyPlate;
      }

      private void HandleOnEmptyPlate()
      {
         // Halts spawning, removal and any shutdown wait when CheckoutStand raises its empty-plate
         // event.
         StopAllCoroutines();
      }

      private void HandleOnBringOutOrder(Recipes.RecipeScoreData scoreData)
      {
         // Same halt when an order is brought out; the score data is not used.
         StopAllCoroutines();
      }

      private bool CheckIntersection2D(Vector2 pointA1, Vector2 pointA2, Vector2 pointB1, Vector2 pointB2)
      {
         // Writes segment A's line as a*x + b*y + c = 0. Putting each end of segment B into it
         // tells which side of the line that end is on.
         float segmentA_a = pointA2.y - pointA1.y;
         float segmentA_b = pointA1.x - pointA2.x;
         float segmentA_c = pointA2.x * pointA1.y - pointA1.x * pointA2.y;

         float intersectionD1 = segmentA_a * pointB1.x + segmentA_b * pointB1.y + segmentA_c;
         float intersectionD2 = segmentA_a * pointB2.x + segmentA_b * pointB2.y + segmentA_c;

         // Both ends strictly on one side means there is no crossing. A value of zero, meaning an
         // end touches the line, still counts as a crossing.
         if ((intersectionD1 < 0 && intersectionD2 < 0) || (intersectionD1 > 0 && intersectionD2 > 0))
            return false;

         float segmentB_a = pointB2.y - pointB1.y;
         float segmentB_b = pointB1.x - pointB2.x;
         float segmentB_c = pointB2.x * pointB1.y - pointB1.x * pointB2.y;

         float intersectionD3 = segmentB_a * pointA1.x + segmentB_b * pointA1.y + segmentB_c;
         float intersectionD4 = segmentB_a * pointA2.x + segmentB_b * pointA2.y + segmentB_c;

         if ((intersectionD3 < 0 && intersectionD4 < 0) || (intersectionD3 > 0 && intersectionD4 > 0))
            return false;

         // A zero determinant means the lines are parallel, so they are rejected even if they
         // overlap. Example: A (0,0)-(2,0) and B (1,1)-(1,-1) give opposite signs both ways and a
         // determinant of -4, so the result is true.
         if (segmentA_a * segmentB_b - segmentB_a * segmentA_b == 0)
            return false;

         return true;
      }

      private bool IsPointInsideArea(Vector2 pointA)
      {
         // The ray's far end is placed beyond the max corner, so it always lies outside the
         // bounding box.
         var areaCentreStart = new Vector2(spawnMaximum.x, spawnMaximum.z) + new Vector2(spawnMaximum.x - spawnMinimum.x, spawnMaximum.z - spawnMinimum.z) + Vector2.one;
         // Even-odd ray cast: counts the polygon edges crossed by the segment from the point to
         // the far end. With min (0,0) and max (4,4), the far end is (9,9).
         var numberOfIntersections = 0;
         for (var i = 0; i < spawnAreaEdgesPositions.Count; i++)
         {
            Vector3 pointB1;
            Vector3 pointB2 = spawnAreaEdgesPositions[i];
            // The last vertex is paired with the first so the polygon is closed.
            if (i == spawnAreaEdgesPositions.Count - 1)
               pointB1 = spawnAreaEdgesPositions[0];
            else
               pointB1 = spawnAreaEdgesPositions[i + 1];

            if (CheckIntersection2D(pointA, areaCentreStart, new Vector2(pointB1.x, pointB1.z), new Vector2(pointB2.x, pointB2.z)))
               numberOfIntersections++;
         }

         // An odd crossing count means inside, such as one crossing from within; zero or two means
         // outside.
         return (numberOfIntersections % 2) != 0;
      }

      private void DetectMinMax()
      {
         // Only the x and z bounds are set, and y stays 0 for both. The edge list must not be
         // empty, because LINQ Min and Max throw on an empty sequence.
         spawnMinimum.x = spawnAreaEdges.Min(edge => edge.position.x);
         spawnMinimum.z = spawnAreaEdges.Min(edge => edge.position.z);

         spawnMaximum.x = spawnAreaEdges.Max(edge => edge.position.x);
         spawnMaximum.z = spawnAreaEdges.Max(edge => edge.position.z);
      }

      public void DestroyCardboard(CardboardBehaviour cb = null)
      {
         // Without an argument, the first listed cardboard is taken; an empty list gives null and
         // nothing is dissolved.
         CardboardBehaviour firstCardboard = cb != null ? cb : cardboards.FirstOrDefault();
         if (firstCardboard != null)
            firstCardboard.StartDissolve(1f, cardboardData.enemyDissolveTime, () => { cardboards.Remove(firstCardboard); Destroy(firstCardboard.gameObject); });

         // Once the list is empty, the periodic removal stops and the shutdown wait begins.
         if (cardboards.Count == 0)
         {
            StopDisappearingCoroutine();
            shutDownCoroutine = StartCoroutine(ShutDownCoroutine());
         }
      }

      private void SpawnCardboard()
      {
         // No spawn happens while a checkout is running, so the count stays the same for the
         // caller.
         if (CheckoutStand.Me != null && CheckoutStand.Me.DuringCheckout)
            return;

         bool foundingPosition = false;
         Vector3 spawnPosition;
         // Rejection sampling: picks random x and z within the bounds at this spawner's height,
         // and retries until the point is far enough from every cardboard and inside the polygon.
         do
         {
            spawnPosition = new Vector3(UnityEngine.Random.Range(spawnMinimum.x, spawnMaximum.x),
                                               transform.position.y,
                                               UnityEngine.Random.Range(spawnMinimum.z, spawnMaximum.z));

            // In a do-while, continue jumps to the condition, which is still false here, so a
            // point too close to another cardboard is simply retried.
            if (cardboards.Count > 0 && cardboards.Min(spawned => Vector3.Distance(spawned.transform.position, spawnPosition)) < minCardboardDistance)
               continue;

            foundingPosition = IsPointInsideArea(new Vector2(spawnPosition.x, spawnPosition.z));
         }
         while (foundingPosition == false);

         var spawned = Instantiate(prefabToSpawn, spawnPosition, Quaternion.identity).GetComponent<CardboardBehaviour>();
         // Starts a dissolve with target 0, the opposite of the 1 used when a cardboard is
         // removed.
         spawned.StartDissolve(0, cardboardData.enemyDissolveTime, null, true);
         spawned.Initialize(this,
                            cardboardData.enemyStartAttackAfterTime,
                            cardboardData.enemyAttackInterval,
                            cardboardData.enemyPlayerHitTimePenalty,
                            cardboardData.cardboardThrowForce);
         // Each cardboard is given the product list gathered in Start.
         spawned.AvailableProducts = availableProductsToThrow;
         cardboards.Add(spawned);
      }

      private void OnDrawGizmosSelected()
      {
         // Starts at 1 so each edge is drawn from the previous vertex, and the closing edge is
         // added at the last one; with fewer than two edges nothing is drawn.
         for (int i = 1; i < spawnAreaEdges.Count; i++)
         {
            Gizmos.color = Color.red;
            Gizmos.DrawLine(spawnAreaEdges[i - 1].position, spawnAreaEdges[i].position);
            if (i == spawnAreaEdges.Count - 1)
               Gizmos.DrawLine(spawnAreaEdges[i].position, spawnAreaEdges[0].position);
         }
      }
   }
}
