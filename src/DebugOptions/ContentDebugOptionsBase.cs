/*
 * Base for per-game-state debug panels. A subclass fills debugDrawers in InitDependencies, and
 * DrawContent renders a row of tab buttons followed by the selected drawer. A drawer whose CanDraw
 * is false is neither offered nor drawn, but the selection itself is kept. Callers can add and
 * remove callback-based drawers at runtime through the register methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.UI.Editor;
using UnityEngine;

namespace DebugOptions
{
    public abstract class ContentDebugOptionsBase : IContentDebugOptions
    {
        private IDebugDrawer currentDebugDrawer; 
        
        private const int MAX_DEBUG_BUTTONS_ROW = 8;
        
        protected List<IDebugDrawer> debugDrawers = new List<IDebugDrawer>();
        
        protected ContentDebugOptionsBase()
        {
            // Runs inside the base constructor, before any subclass constructor body. The first
            // drawer added becomes the selected one; if none is added, the panel shows only the
            // switcher.
            InitDependencies();
            if (debugDrawers.Count > 0)
            {
                currentDebugDrawer = debugDrawers.First();
            }
        }

        public abstract GameState ContentState { get; }

        protected abstract void InitDependencies();
        public virtual bool AvailableInMenu => false;
        public IReadOnlyList<IDebugDrawer> DebugDrawers => debugDrawers;
        public string DebugName { get; }
        
        public void DrawContent()
        {
            DrawDependableDebugButtons();
            if (CanDrawDebug(currentDebugDrawer))
            {
                currentDebugDrawer.DrawContent();
            }

        }

        private void DrawDependableDebugButtons()
        {
            GUILayout.BeginHorizontal();
            var currentDrawerDebugName = currentDebugDrawer != null ? currentDebugDrawer.DebugName : string.Empty;
            GUILayout.Label("Current view: " + currentDrawerDebugName, EditorLayoutSize.XXL);
            GUILayout.Label("Change to: ", EditorLayoutSize.L);
            for (int i = 0; i < debugDrawers.Count; i++)
            {
                // Starts a new row at every 8th index (i = 8, 16, ...). Indexes skipped below
                // still count, so a row may hold fewer than 8 buttons.
                if (i > 0 && (i % MAX_DEBUG_BUTTONS_ROW) == 0)
                {
                    GUILayout.EndHorizontal();
                    GUILayout.BeginHorizontal();
                }

                var drawer = debugDrawers[i];
                if (!CanDrawDebug(drawer))
                {
                    continue;
                }
                
                if (currentDebugDrawer != null && currentDebugDrawer == drawer)
                {
                    continue;
                }

                // Button width is a base of 40 plus 5 pixels per character: "Base" gives 60 and
                // "DishSpawner" gives 95.
                if (GUILayout.Button(drawer.DebugName, GUILayout.Width(40 + (drawer.DebugName.Length * 5))))
                {
                    currentDebugDrawer = drawer;
                }
            }

            GUILayout.EndHorizontal();
        }

        private bool CanDrawDebug(IDebugDrawer target)
        {
            if (target == null)
            {
                return false;
            }
            
            // Only dependable drawers are gated here; any other non-null drawer is always
            // drawable.
            if (target is IDependableDebugDrawer dependableDebug && !dependableDebug.CanDraw)
            {
                return false;
            }

            return true;
        }

        public void SetCurrentContent(GameState content)
        {
        }
        
        public void RegisterInjectableDebug(Action action, string desiredDebugName, Func<bool> canDrawRequirement = null)
        {
            // New drawers are appended after the subclass drawers, and registering the same action
            // twice adds two entries.
            debugDrawers.Add(new InjectableDebugDrawer(action, desiredDebugName, canDrawRequirement));
        }
        
        public void UnregisterInjectableDebug(Action action)
        {
            var toBeRemoved = debugDrawers.Where(x => x is InjectableDebugDrawer injectable && injectable.DrawDebugAction.Equals(action));
            // Removes every injectable entry whose action is equal under delegate equality (same
            // method and target), then builds a new list. Except also collapses any drawer
            // instance that occurs more than once.
            debugDrawers = debugDrawers.Except(toBeRemoved).ToList();
        }
    }
}
