/*
 * Describes where a decorating state takes its product part from: a specific selected part, the
 * spawner, or whichever is available. The three factories set all three properties consistently,
 * and the private setters mean only the factories can set them.
 */
using JetBrains.Annotations;

namespace Sushi.NigiriCreation
{
    [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
    public class ProductDecorationInput
    {
        public ProductSourceType ProductSource { get; private set; }
        public ProductPart SelectedProductPart { get; private set; }
        public int ProductId { get; private set; }

        /// <summary>
        /// ProductId is taken from the part, so the id and the part always match.
        /// </summary>
        public static ProductDecorationInput GetUseSelectedProduct(ProductPart productPart)
        {
            return new ProductDecorationInput
            {
                ProductSource = ProductSourceType.SelectedProductPart,
                SelectedProductPart = productPart,
                ProductId = productPart.ID
            };
        }

        /// <summary>
        /// For the spawner and any-source cases, SelectedProductPart is null and only the id is
        /// used.
        /// </summary>
        public static ProductDecorationInput GetUseSpawner(int productId)
        {
            return new ProductDecorationInput
            {
                ProductSource = ProductSourceType.FromSpawner,
                SelectedProductPart = null,
                ProductId = productId
            };
        }

        public static ProductDecorationInput GetUseAny(int productId)
        {
            return new ProductDecorationInput
            {
                ProductSource = ProductSourceType.AnyPossible,
                SelectedProductPart = null,
                ProductId = productId
            };
        }
    }
}
