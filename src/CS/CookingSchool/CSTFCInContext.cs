/*
 * Reports true when the active context strategy's data type equals context, with toCheck choosing
 * between the source and the destination type. Every check logs the type it found.
 */
using UnityEngine;

namespace CS.CookingSchool
{
	public class CSTFCInContext : MonoBehaviour, ICookSchoolTaskFinishCondition
	{
		public enum ContextToCheck
		{
			Source,
			Destination
		}

		public ContextToCheck toCheck = ContextToCheck.Destination;
		public ContextObjectsTypes context;

		public bool Check()
		{
			var activeStrategy = LanleTix.Singleton<ContextStrategyController>.Me.CurrentStrategy;

			// A missing strategy or context, or a getter that returns false, gives false and logs
			// null.
			if (activeStrategy != null && activeStrategy.Context != null)
			{
				var contextType = ContextObjectsTypes.Blank;
				var contextCheck = false;

				if (toCheck == ContextToCheck.Destination)
				{
					contextCheck = activeStrategy.Context.GetDestDataType(out contextType);
				}
				else
				{
					contextCheck = activeStrategy.Context.GetSrcDataType(out contextType);
				}

				if (contextCheck)
				{
					Debug.Log("Context type: " + contextType);

					return context == contextType;
				}
			}
			Debug.Log("Context type: null");
			return false;
		}
	}
}
