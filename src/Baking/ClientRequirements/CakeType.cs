/*
 * Client requirement that sorts a cake into Cookies or Cake by its portion count. It passes when
 * the wanted Type is Any or matches that result.
 */
using Baking.Checkout;

namespace Baking.ClientRequirements
{
  public class CakeType : IBakingClientRequirement
  {
    public BakingClient.IdentifyCakeTypesByClient Type { get; set; } = BakingClient.IdentifyCakeTypesByClient.Any;

    public bool IsCakeMeetRequirement(Cake cake)
    {
      if (Type == BakingClient.IdentifyCakeTypesByClient.Any || Type == GetCakeType(cake))
      {
        return true;
      }
      return false;
    }

    public static BakingClient.IdentifyCakeTypesByClient GetCakeType(Cake cake)
    {
      // A cake at or below the threshold counts as Cookies. For example, with a threshold of 4, 4
      // portions gives Cookies and 5 gives Cake.
      if (cake.CurrentPortionCount <= Game.Configurations.Baking.Common.CheckoutAttributes.PortionCakeTypeThreshold)
      {
        return BakingClient.IdentifyCakeTypesByClient.Cookies;
      }
      return BakingClient.IdentifyCakeTypesByClient.Cake;
    }
  }
}
