using Baking;
using Baking.PhotoOfTheDay;
using Configuration;
using Xunit;

[Collection("Engine")]
public class BakingJobPhotoOfTheDayTests
{
	[Fact]
	public void ThePhotoGetsTheBaseReactionsOfItsTierAndHashtagsPlusTheBonusOfItsBand()
	{
		BakingPhotoOfTheDayConfiguration photo = BakingJobKneadingTests.StartWithBaking(BakingJobKneadingTests.Node<PhotoOfTheDayConfigurationNode>(
			"{\"reactionsAmountData\":{" +
			"\"dataCollection\":[{\"tierLevel\":1,\"pairedHashtags\":2,\"reactionsAmount\":20},{\"tierLevel\":1,\"pairedHashtags\":3,\"reactionsAmount\":30}]," +
			"\"dataCollectionModifiers\":[{\"minRangeValue\":10,\"maxRangeValue\":30,\"minRandomValue\":5,\"maxRandomValue\":6}]}," +
			"\"reactionsQualityData\":{\"dataCollection\":[{\"tierLevel\":1,\"complexityType\":\"#simple\",\"reaction\":0,\"complexityValue\":35}]}}")).PhotoOfTheDay;

		Assert.Equal(25, photo.ReactionsAmountData[BakeryRankingTier.Tier2, 2]);
		Assert.Equal(30, photo.ReactionsAmountData[BakeryRankingTier.Tier2, 3]);
		Assert.Equal(0, photo.ReactionsAmountData[BakeryRankingTier.Tier1, 2]);
		Assert.Equal(35, photo.ReactionsQualityData[BakeryRankingTier.Tier2, SocialReactionType.Like, "#simple"].ComplexityValue);
		Assert.Null(photo.ReactionsQualityData[BakeryRankingTier.Tier2, SocialReactionType.Like, "#Simple"]);
	}
}
