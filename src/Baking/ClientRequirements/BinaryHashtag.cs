/*
 * Client requirement that reports every cake as failing it.
 */
namespace Baking.ClientRequirements
{
  public class BinaryHashtag : IBakingClientRequirement
  {
    private string selectedHashtag;
	  
    public bool IsCakeMeetRequirement(Cake cake)
    {
	    return false;
    }
  }
}
