// Stand-in for Mesh Baker (DigitalOpus): the shader texture property type that TextureBlender names; src reads none of its members.
namespace DigitalOpus.MB.Core
{
	public class ShaderTextureProperty
	{
	}
}
