/// <summary>
/// Reports through MixActive whether a product part mixer is currently mixing.
/// </summary>
public interface IProductPartMixer
{
	bool MixActive { get; }
}
