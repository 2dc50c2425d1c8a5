/*
 * Pooled grids of tutorial blocks that expand under a category button. After Init creates the
 * block and grid pools, TutorialGridsController takes a grid for each displayed category and fills
 * it with pooled blocks built from that category's tutorials. It places the grid right after the
 * button among its siblings and records it in activeGrids, keyed by the button. Each
 * GUITutorialsGrid animates its layout height in Update toward the height its rows need, or toward
 * zero when hiding. At zero it deactivates and calls back, and the controller then returns the
 * blocks and the grid to the pools and drops the button's entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Sushi.GUI.Phone.Tutorial
{
    [AddComponentMenu("Sushi Tutorial App Tutorials Grid")]
    public class GUITutorialsGrid : PoolableObject
    {
        [SerializeField] private GridLayoutGroup gridLayoutGroup;
        [SerializeField] private LayoutElement layoutElement;
        [SerializeField] private RectMask2D rectMask;
        /// <summary>
        /// For example, at 200 units per second a 400-unit grid takes 2 s to open.
        /// </summary>
        [SerializeField, Tooltip("UI units per second")] private float resizeSpeed = 200f;

        private readonly List<GUITutorialBlock> blocks = new List<GUITutorialBlock>();
        private Action<GUITutorialsGrid> onHidden;
        private float targetSize;
        
        /// <summary>
        /// Set by the controller and used as the key to remove this grid from activeGrids once
        /// hiding completes.
        /// </summary>
        [NonSerialized] public GUICategoryButton parentButton;
        
        public IReadOnlyList<GUITutorialBlock> Blocks => blocks;
        private float CurrentSize
        {
            // Min and preferred height move together so the layout gives the grid exactly this
            // height.
            get => layoutElement.minHeight;
            set
            {
                layoutElement.minHeight = value;
                layoutElement.preferredHeight = value;
            }
        }

        public override void SetAlive(bool alive)
        {
            IsAlive = alive;

            // Returning to the pool clears the block list and the button, so the next use starts
            // empty.
            if (!alive)
            {
                Clear();
            }
        }
        
        public void Show()
        {
            gameObject.SetActive(true);
            // Height is recomputed from the current block count on every Show, including when a
            // collapsing grid is reopened.
            StartResizeAnimation(CalculateHeight());
        }

        public void Hide(Action<GUITutorialsGrid> onHidden)
        {
            // If Show runs before the collapse finishes, the target changes from zero and this
            // callback never fires, so the grid stays in activeGrids.
            this.onHidden = onHidden;
            StartResizeAnimation(0);
        }

        private void Clear()
        {
            blocks.Clear();
            parentButton = null;
        }
        
        private void StartResizeAnimation(float targetSize)
        {
            this.targetSize = targetSize;
            // Enabling the component starts Update, and the mask clips blocks beyond the current
            // height while resizing.
            enabled = true;
            rectMask.enabled = true;
        }

        private void OnAnimationCompleted()
        {
            // Only a collapse to zero deactivates the grid and reports back; an expansion just
            // stops updating.
            if (targetSize == 0)
            {
                gameObject.SetActive(false);
                onHidden?.Invoke(this);
            }

            enabled = false;
            rectMask.enabled = false;
        }
        
        private void Update()
        {
            // Exact equality is reached because MoveTowards returns the target itself once it is
            // within one step.
            if (CurrentSize == targetSize)
            {
                OnAnimationCompleted();
                return;
            }
            
            // Each frame moves by deltaTime times resizeSpeed; for example, 0.016 × 200 = 3.2
            // units.
            CurrentSize = Mathf.MoveTowards(CurrentSize, targetSize, Time.deltaTime * resizeSpeed);
        }
        
        public void AddBlock(GUITutorialBlock block)
        {
            if (block.transform.parent != transform)
            {
                // Reparents only when needed, keeping local values rather than world position.
                block.transform.SetParent(transform, false);
            }

            // Sibling index equals the current count, so blocks sit in the order they were added.
            block.transform.SetSiblingIndex(blocks.Count);
            blocks.Add(block);
            
            block.SetActive(true);
        }
        
        private float CalculateHeight()
        {
            // constraintCount is used as cells per line, and the next two lines are a ceiling
            // division. For example, 5 blocks with 2 per line gives (5+2-1)/2 = 3 lines. With cell
            // 100, spacing 10 and padding 5+5, the height is 3×110−10+10 = 330.
            int rowCount = gridLayoutGroup.constraintCount;
            int lineCountFractional = blocks.Count + rowCount - 1;
            int lineCount = lineCountFractional / rowCount;
            float spacingY = gridLayoutGroup.spacing.y;
            float cellSizeY = gridLayoutGroup.cellSize.y;
            var padding = gridLayoutGroup.padding;
            
            return lineCount * (cellSizeY + spacingY) - spacingY + padding.top + padding.bottom;
        }
    }
    
    [Serializable]
    public class TutorialGridsController
    {
        /// <summary>
        /// Initial pool sizes handed to the object pools.
        /// </summary>
        [SerializeField] private int initGridsPoolSize = 2;
        [SerializeField] private int initBlocksPoolSize = 5;
        
        [SerializeField] private Transform contentParent;
        [SerializeField] private GUITutorialsGrid gridTemplate;
        [SerializeField] private GUITutorialBlock blockTemplate;
        
        private ITutorialBlockEventsListener blockEventsListener;

        private SingleObjectPool<GUITutorialBlock> blocksPool;
        private SingleObjectPool<GUITutorialsGrid> gridsPool;
        /// <summary>
        /// Maps each category button to its grid; a grid stays here while it collapses until the
        /// collapse completes.
        /// </summary>
        private Dictionary<GUICategoryButton, GUITutorialsGrid> activeGrids = new Dictionary<GUICategoryButton, GUITutorialsGrid>();

        public void Init(ITutorialBlockEventsListener blockEventsListener)
        {
            this.blockEventsListener = blockEventsListener;
            // The templates themselves are hidden; the pools are built from them.
            gridTemplate.gameObject.SetActive(false);
            blockTemplate.gameObject.SetActive(false);
            blocksPool = new SingleObjectPool<GUITutorialBlock>(initBlocksPoolSize, blockTemplate, contentParent);
            gridsPool = new SingleObjectPool<GUITutorialsGrid>(initGridsPoolSize, gridTemplate, contentParent);
        }
        
        public void DisplayTutorials(GUICategoryButton categoryButton)
        {
            // A grid already tied to the button, whether open or collapsing, is reshown instead of
            // building a new one.
            if (activeGrids.TryGetValue(categoryButton, out GUITutorialsGrid existingGrid))
            {
                existingGrid.Show();
                return;
            }

            var grid = gridsPool.Take(true, null);
            grid.parentButton = categoryButton;
            var blocksData = CreateBlockData(categoryButton.Data);
            foreach (var data in blocksData)
            {
                var block = blocksPool.Take(true, grid.transform);
                block.SetData(data);
                grid.AddBlock(block);
            }
            // Moved after it is filled so the grid sits right after its button.
            SetBelowInHierarchy(grid.transform, categoryButton.transform);
            grid.Show();
            
            activeGrids.Add(categoryButton, grid);
        }

        public void HideTutorials(GUICategoryButton categoryButton)
        {
            if (!activeGrids.TryGetValue(categoryButton, out var activeGrid))
            {
                return;
            }

            // The entry stays in activeGrids until the collapse animation calls back.
            activeGrid.Hide(OnGridHideCompleted);
        }

        private void OnGridHideCompleted(GUITutorialsGrid grid)
        {
            // Blocks are deactivated and pooled first, and the button key is used while
            // parentButton is still set, before the grid is put back.
            for (int i = 0; i < grid.Blocks.Count; i++)
            {
                var block = grid.Blocks[i];
                block.SetActive(false);
                blocksPool.Put(block);
            }
            
            activeGrids.Remove(grid.parentButton);
            gridsPool.Put(grid);
        }

        private IEnumerable<TutorialBlockData> CreateBlockData(CategoryButtonData categoryButtonData)
        {
            // Lazy sequence, enumerated once by DisplayTutorials.
            return categoryButtonData.Tutorials.Select(x => new TutorialBlockData(x, blockEventsListener));
        }

        private static void SetBelowInHierarchy(Transform moved, Transform anchor)
        {
            // Puts moved right after anchor. If moved is at 5 and anchor at 2, it goes to 3. If
            // moved is at 1 and anchor at 4, index 4 is kept, because the anchor shifts down to 3
            // when moved is taken out.
            int movedIndex = moved.GetSiblingIndex();
            int anchorIndex = anchor.GetSiblingIndex();
            if (movedIndex > anchorIndex)
            {
                anchorIndex++;
            }

            moved.SetSiblingIndex(anchorIndex);
        }

        public void UpdateUnlockStatus()
        {
            // Covers every grid in activeGrids, including ones still collapsing.
            foreach (var grid in activeGrids.Values)
            {
                for (int i = 0; i < grid.Blocks.Count; i++)
                {
                    grid.Blocks[i].UpdateUnlockStatus();
                }
            }
        }
    }
}
