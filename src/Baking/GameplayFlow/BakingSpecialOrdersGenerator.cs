/*
 * Creates new special orders with randomized future realization times and keeps a per-tier cadence
 * for how many to make each in-game day. Initialize and UpdateStateForNewDay set the count that
 * the one-argument GenerateSpecialOrders reads. Each order gets its requirements from
 * configuration and a day chosen at random within the configured delay range. It also gets a time
 * slot in that day's checkout window that keeps a minimum gap from every order already scheduled
 * that day, including orders made earlier in the same batch.
 */
using System;
using System.Collections.Generic;
using LanleTix;
using UnityEngine;

namespace Baking.GameplayFlow
{
	public class BakingSpecialOrdersGenerator
	{
		private int PossibleDateCheckInGameMinutesInterval
		{
			// Step, in in-game minutes, between candidate slots in a day's checkout window.
			get { return 5; }
		}
		
		private int SpecialOrderToGenerateCount
		{
			get;
			set;
		}
		
		private int DaysDelayForNextGeneration
		{
			get;
			set;
		}
		
		private int PlayerBakeryGlobalRanking
		{
			get { return Game.Services.GetService<BakingService>().BakeryRanking.GetPlayerRankingPosition(); }
		}

		public void Initialize()
		{
			BakeryRankingTier currentTier = Game.Services.GetService<BakingService>().PlayerStats.CurrentTier;
			DaysDelayForNextGeneration = Game.Configurations.Baking.SpecialOrders.GetDaysDelayBetweenNewSpecialOrders(currentTier);
			SpecialOrderToGenerateCount = Game.Configurations.Baking.SpecialOrders.GetDayNewSpecialOrderCount(currentTier);
		}

		public void UpdateStateForNewDay()
		{
			BakeryRankingTier currentTier = Game.Services.GetService<BakingService>().PlayerStats.CurrentTier;

			// With a configured delay of 2, Initialize sets the delay to 2. The next two new days
			// set the count to 0 and lower the delay to 1 and then 0. The third day resets the
			// delay to 2 and restores the count, so orders come on every third day.
			if (DaysDelayForNextGeneration == 0)
			{
				// Allow generate next specialoder
				DaysDelayForNextGeneration = Game.Configurations.Baking.SpecialOrders.GetDaysDelayBetweenNewSpecialOrders(currentTier);
				SpecialOrderToGenerateCount = Game.Configurations.Baking.SpecialOrders.GetDayNewSpecialOrderCount(currentTier);
			}
			else
			{
				// It will not be possible to generate specialorders that day
				SpecialOrderToGenerateCount = 0;
				DaysDelayForNextGeneration--;
			}
		}

		public List<IBakingSpecialOrder> GenerateSpecialOrders(IReadOnlyList<IBakingSpecialOrderRead> allSpecialOrders)
		{
			return GenerateSpecialOrders(allSpecialOrders, SpecialOrderToGenerateCount);
		}

		public List<IBakingSpecialOrder> GenerateSpecialOrders(IReadOnlyList<IBakingSpecialOrderRead> allSpecialOrders, int predefinedCount)
		{
			List<IBakingSpecialOrder> generatedSpecialOrders = new List<IBakingSpecialOrder>();
			List<IBakingSpecialOrderRead> specialOrdersTogenerationConsiderations = new List<IBakingSpecialOrderRead>(allSpecialOrders);
			
			for (int i = 0; i < predefinedCount; i++)
			{
				IBakingSpecialOrder bakingSpecialOrder = CreateSpecialOrder(specialOrdersTogenerationConsiderations);
				// Adding each new order to the considered list lets later orders in the batch
				// avoid its time slot.
				specialOrdersTogenerationConsiderations.Add(bakingSpecialOrder);
				generatedSpecialOrders.Add(bakingSpecialOrder);
			}

			return generatedSpecialOrders;
		}

		private BakingSpecialOrder CreateSpecialOrder(IReadOnlyList<IBakingSpecialOrderRead> allSpecialorders)
		{
			var requirements = Game.Configurations.Baking.SpecialOrders.StandardRequirementsGenerator.GenerateRequirements();
			var realizationDateTime = GetRealizationDate(requirements, allSpecialorders);
			// The checkout window opens one checkout span before the realization time.
			var realizationCheckoutBeginTime = realizationDateTime.Subtract(GetInGameTimeSpanForCheckout());
			return BakingSpecialOrder.CreateOrder(Guid.NewGuid().ToString(), realizationDateTime, realizationCheckoutBeginTime, requirements);
		}

		private DateTime GetRealizationDate(List<BakingSpecialOrderRequirement> orderRequirements, IReadOnlyList<IBakingSpecialOrderRead> allSpecialorders)
		{
			int minimiumDayDelay = Game.Configurations.Baking.SpecialOrders.OrderMinimumRealizationDay;
			int maximumDayDelay = Game.Configurations.Baking.SpecialOrders.OrderMaximumRealizationDay;
			
			// Unity's integer Random.Range excludes the maximum, so delays run from the minimum up
			// to one below the maximum.
			int randomDayDelay = UnityEngine.Random.Range(minimiumDayDelay, maximumDayDelay);
			// Dates are counted from DateTime.MinValue by the current day number plus the delay.
			DateTime desiredDayForOrder = DateTime.MinValue.AddDays(Game.CurrentBakingGameService.BakingTime.CurrentDay).AddDays(randomDayDelay);
			
			// Get hour for order within desired day
			while (!GetRealizationHour(allSpecialorders, desiredDayForOrder, out desiredDayForOrder))
			{
				randomDayDelay++;
				desiredDayForOrder = DateTime.MinValue.AddDays(Game.CurrentBakingGameService.BakingTime.CurrentDay).AddDays(randomDayDelay);
			}

			return desiredDayForOrder;
		}

		private bool GetRealizationHour(IReadOnlyList<IBakingSpecialOrderRead> allSpecialorders, DateTime desiredDay, out DateTime result)
		{
			List<DateTime> desiredDayOrders = GetDesiredDayOrders(allSpecialorders, desiredDay);
			List<DateTime> desiredDatePossibleRealizationDates = GetDayPossibleRealizationDates(desiredDayOrders,desiredDay);

			if (desiredDatePossibleRealizationDates.Count > 0)
			{
				result = desiredDatePossibleRealizationDates.RandomElement();
				return true;
			}

			result = DateTime.MinValue;
			return false;
		}

		private List<DateTime> GetDesiredDayOrders(IReadOnlyList<IBakingSpecialOrderRead> allSpecialorders, DateTime desiredDay)
		{
			List<DateTime> desiredDayOrders = new List<DateTime>();

			foreach (var specialOrder in allSpecialorders)
			{
				// Day of year and year together match the same calendar date.
				if (specialOrder.RealizationDate.DayOfYear == desiredDay.DayOfYear)
				{
					if (specialOrder.RealizationDate.Year == desiredDay.Year)
					{
						desiredDayOrders.Add(specialOrder.RealizationDate);
					}
				}
			}

			return desiredDayOrders;
		}
		
		private List<DateTime> GetDayPossibleRealizationDates(List<DateTime> otherOrdersDateTimes, DateTime desiredDay)
		{
			List<DateTime> possibleRealizationDateTimes = new List<DateTime>();
			
			int checkoutBeginHour = Game.Configurations.Baking.SpecialOrders.GetOrderCheckoutBeginHour();
			int checkoutSpawnInMinutesDuration = Game.Configurations.Baking.SpecialOrders.GetMinutesSpanForOrderCheckout();
			TimeSpan requiredIntervalBetweenOrders = GetInGameTimeSpanForCheckout();
			
			// A begin hour of 10 and a 30-minute duration test 10:00, 10:05 and so on through
			// 10:25, six slots in all; the end of the duration itself is excluded.
			for (int minuteOffset = 0; minuteOffset < checkoutSpawnInMinutesDuration; minuteOffset+= PossibleDateCheckInGameMinutesInterval)
			{
				DateTime testedDateTime = desiredDay.Date.AddHours(checkoutBeginHour).AddMinutes(minuteOffset);
				if (!RealizationDateConflictsWithOtherOrders(testedDateTime, requiredIntervalBetweenOrders, otherOrdersDateTimes))
				{
					possibleRealizationDateTimes.Add(testedDateTime);
				}
			}
			
			return possibleRealizationDateTimes;
		}

		private bool RealizationDateConflictsWithOtherOrders(DateTime dateToTest, TimeSpan requiredIntervalBetweenOrders, List<DateTime> otherDates)
		{
			foreach (var otherDate in otherDates)
			{
				// Together these flag a conflict when the two times lie within the interval of
				// each other, ends included: with a 20-minute interval and another order at 10:10,
				// both 10:00 and 10:30 conflict while 10:35 does not.
				bool isTimeRightBefore = !(dateToTest < otherDate.Subtract(requiredIntervalBetweenOrders)) && !(dateToTest > otherDate);
				bool isTimeRightAfter = !(otherDate < dateToTest.Subtract(requiredIntervalBetweenOrders)) && !(otherDate > dateToTest);

				if (isTimeRightBefore || isTimeRightAfter)
				{
					return true;
				}
			}

			return false;
		}

		private TimeSpan GetInGameTimeSpanForCheckout()
		{
			int hoursSpanForCheckout = Game.Configurations.Baking.SpecialOrders.GetHoursSpanForOrderCheckout();
			float dayTotalRealSecondsDuration = Game.CurrentBakingGameService.BakingTime.DayTotalSecondsDuration;

			// Dividing the int by a float gives float division, so the fraction is kept.
			float fitCheckoutSpanInDayDuration = hoursSpanForCheckout / dayTotalRealSecondsDuration;
			float minimumSecondsDurationForOrderCheckout = Game.Configurations.Baking.SpecialOrders.OrderCheckoutMinimumSecondsDuration;

			float realSecondsOrderCheckoutDuration = fitCheckoutSpanInDayDuration * minimumSecondsDurationForOrderCheckout;
			// The product is read as hours: 2 hours, a 600-second day and a 60-second minimum give
			// 2 / 600 * 60 = 0.2, which is 12 minutes.
			return TimeSpan.FromHours(realSecondsOrderCheckoutDuration);
		}
	}
}
