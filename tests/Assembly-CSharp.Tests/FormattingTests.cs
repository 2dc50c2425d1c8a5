/*
 * Checks text helpers: EGUIMarker's m:ss time, the string extension AllIndexesOf (which returns a
 * count of matches), and SpecificationPresets mapping hardware names and memory sizes.
 */
using System;
using Xunit;

public class FormattingTests
{
	[Fact]
	public void MarkerTimeShowsMinutesAndPaddedSecondsWithoutSignOrHours()
	{
		// 3725 s is 1 h 2 min 5 s; the hours are dropped, leaving 2:05, and a negative time shows
		// as its magnitude.
		Assert.Equal("2:05", EGUIMarker.SecondsToTimeString(3725f));
		Assert.Equal("1:05", EGUIMarker.SecondsToTimeString(-65f));
		Assert.Equal("0:00", EGUIMarker.SecondsToTimeString(0f));
	}

	[Fact]
	public void OccurrencesAreCountedWithoutOverlapAndAnEmptySearchIsRejected()
	{
		// Matching resumes after each match, so "aa" occurs twice in "aaaa", not three times.
		Assert.Equal(2, "aaaa".AllIndexesOf("aa"));
		Assert.Equal(3, "#cake #cream #cake".AllIndexesOf("#"));
		Assert.Equal(0, "sushi".AllIndexesOf("pizza"));
		Assert.Throws<ArgumentException>(() => "sushi".AllIndexesOf(""));
	}

	[Fact]
	public void HardwareNamesMapToQualityTiersAndMemoryRoundsUpToABucket()
	{
		// Known GPU and CPU names map to preset 1; a name with no preset gives -1.
		Assert.Equal(1, SpecificationPresets.GetPresetID("NVIDIA GeForce GTX 1080 Ti", SpecificationPresetType.GPU));
		Assert.Equal(1, SpecificationPresets.GetPresetID("Intel(R) Core(TM) i7-8700K CPU @ 3.70GHz", SpecificationPresetType.CPU));
		Assert.Equal(-1, SpecificationPresets.GetPresetID("Unknown Adapter", SpecificationPresetType.GPU));
		// Memory rounds up to the next bucket: 0 gives the smallest, 2048, 3000 gives 4096, and a
		// size already on a bucket stays.
		Assert.Equal(2048, SpecificationPresets.GetMemoryCeiling(0));
		Assert.Equal(4096, SpecificationPresets.GetMemoryCeiling(3000));
		Assert.Equal(8192, SpecificationPresets.GetMemoryCeiling(8192));
		Assert.Equal(65536, SpecificationPresets.GetMemoryCeiling(65536));
	}
}
