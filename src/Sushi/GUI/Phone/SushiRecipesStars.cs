/*
 * Colors a fixed set of star images. The first fullStarsCount stars use the full color and the
 * rest use an empty color, which switches to the highlighted variant when the row is highlighted.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Sushi.GUI.Phone
{
   public class SushiRecipesStars : MonoBehaviour
   {
      [SerializeField]
      private List<Image> starImages;
      [SerializeField]
      private Color fullColor;
      [SerializeField]
      private Color emptyColor;
      [SerializeField]
      private Color emptyHighlightedColor;

      private int fullStarsCount;
      private bool isHighlighted;

      public void SetAmount(int value)
      {
         fullStarsCount = value;
         UpdateColors();
      }

      public void SetHighlighted(bool value)
      {
         isHighlighted = value;
         UpdateColors();
      }

      private void UpdateColors()
      {
         var emptyCol = isHighlighted ? emptyHighlightedColor : emptyColor;

         for (var i = 0; i < starImages.Count; i++)
         {
            // With three images and a count of 2, stars 0 and 1 are full and star 2 is empty. A
            // count of 0 or less leaves every star empty.
            starImages[i].color = i < fullStarsCount ? fullColor : emptyCol;
         }
      }
   }
}
