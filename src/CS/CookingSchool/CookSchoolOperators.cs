/*
 * Contracts for cooking-school tasks: counters that report value changes, and setup elements that
 * are applied, some after load or at the finale. It also declares finish conditions that are
 * checked, and enums for equality, inequality and range comparisons.
 */
namespace CS.CookingSchool
{
	using System;

	public interface ICookSchoolCounterElement
	{
		event Action<int> ValueChanged;
	}

	public interface ICookSchoolTaskSetupElement
	{
		void Apply();
	}

	public interface IFirstPlaySetupElement : ICookSchoolTaskSetupElement
	{
		bool ApplyAfterLoad { get; set; }
	}

	public interface ICookSchoolTaskSetupOrFinaleElement : ICookSchoolTaskSetupElement
	{
		bool AtFinale { get; }
	}

	public interface ICookSchoolTaskFinishCondition
	{
		bool Check();
	}

	/// <summary>
	/// Bit flags, so comparisons can combine: LessThan together with Equal gives 3.
	/// </summary>
	[Flags]
	public enum EqualityCondition
	{
		LessThan = 1 << 0, // 001
		Equal = 1 << 1, // 010
		GreaterThan = 1 << 2 // 100
	}

	public enum InequalityCondition
	{
		LessThan, // 0
		GreaterThan  // 1
	}

	public enum RangeCondition
	{
		Any,
		All
	}
}
