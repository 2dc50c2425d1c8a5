// Stand-in for Amplify Color: a blended field of a volume effect, named by its field and type.
namespace AmplifyColor
{
	public class VolumeEffectField
	{
		public string fieldName;
		public string fieldType;
	}
}
