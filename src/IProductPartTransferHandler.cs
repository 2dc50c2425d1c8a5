/// <summary>
/// Pairs a check on whether a product part can be transferred with the transfer itself.
/// </summary>
public interface IProductPartTransferHandler
{
	bool CanTransferProductPart(ProductPart productPart);

	void TransferProductPart(ProductPart productPart);
}
