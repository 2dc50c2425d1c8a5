/*
 * Serializable record of one score cell: the source that was scored, its score, and a list of
 * stage results, each a string key with a boolean flag. Outside the assembly the flag can only be
 * set through the constructor; SetValue changes it afterwards.
 */
using System;
using System.Collections.Generic;

namespace Pizza
{
    [Serializable]
    public class OrderSummaryDataScoreCell
    {
        [Serializable]
        public class StringWithScore
        {
	        public string Key;
	        public bool Value { get; private set; }

	        public StringWithScore( string info, bool value )
	        {
		        Key = info;
		        Value = value;
	        }

	        internal void SetValue(bool value)
	        {
		        Value = value;
	        }
        }

		public OrderSummaryData.ScoreSourceType SourceType;
		public OrderSummaryData.ScoreType Score;
		public List<StringWithScore> StagesResult = new List<StringWithScore>();
    }
}
