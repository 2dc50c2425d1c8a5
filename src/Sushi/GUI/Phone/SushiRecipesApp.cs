/*
 * Sets up the recipes phone app. Whenever a phone window opens, every recipe details view is
 * unpinned. Opening the app with no previous app jumps to the default view.
 */
using Baking.GUI.PhoneUI;
using UnityEngine;

namespace Sushi.GUI.Phone
{
   public class SushiRecipesApp : SushiMobileApp
   {
      protected override void InitView()
      {
         base.InitView();

         if (PhoneController.Me != null)
         {
            // The subscription is made only when a phone controller exists, and OnDestroy checks
            // for it in the same way before removing it.
            PhoneController.Me.WindowOpened += OnWindowOpened;
         }
      }

      private void OnDestroy()
      {
         if (PhoneController.Me != null)
         {
            PhoneController.Me.WindowOpened -= OnWindowOpened;
         }
      }

      private void OnWindowOpened()
      {
         foreach (var view in AllViews)
         {
            if (view is RecipeDetailsView recipeDetailsView)
            {
               recipeDetailsView.SetPinnedView(false);
            }
         }
      }

      protected override void OnOpenApp()
      {
         base.OnOpenApp();
         // When PreviousApp is set, the current view is kept, so returning from another app
         // restores the last screen.
         if (PhoneController.Me.PreviousApp == null)
         {
            CurrentView = DefaultView;
         }
      }
   }
}
