namespace Configuration
{
	using System;
	using System.Collections;
	using System.Reflection;

	/// <summary>
	/// Abstract base class for all configuration property initialziers
	/// </summary>
	public abstract class PropertyInitializer
	{
		#region Properties
		/// <summary>
		/// When false, the loader should use only one source for the member; aggregating
		/// initializers return true so every source contributes.
		/// </summary>
		public abstract bool AllowProcessingFromMultipleSourceObjects { get; }
		#endregion

		#region Methods
		/// <param name="sourceObject">Object containing member which should have its value used as back-up for target member</param>
		/// <param name="sourceMemberInfo">Target member property or field to check if it should have source member value used as back-up</param>
		/// <param name="targetObject">Object containing member which should have its value set to provided back-up value</param>
		/// <param name="targetMemberInfo">Target member property or field to check if it should have source member value used as back-up</param>
		/// <summary>Processes property, which can, but does need to be assigned with provided value from back-up object</summary>
		public abstract void ProcessProperty(object sourceObject, MemberInfo sourceMemberInfo, object targetObject, MemberInfo targetMemberInfo);
		#endregion
	}

	/// <summary>
	/// Allows to add each element of a list which is defined in object to already existing list inside target object
	/// If a said list doesn't exist, one will be created
	/// </summary>
	public class ListAggregatePropertyInitializer : PropertyInitializer
	{
		#region Properties
		public override bool AllowProcessingFromMultipleSourceObjects => true;
		#endregion

		#region Methods
		/// <summary>Adds all elements of provided back-up list to each other and stores it in target object</summary>
		public override void ProcessProperty(object sourceObject, MemberInfo sourceMemberInfo, object targetObject, MemberInfo targetMemberInfo)
		{
			// The source member must hold an IList; a null or non-list value throws on Count.
			IList backupObjectValue = ReflectionHelpers.GetMemberValue(sourceMemberInfo, sourceObject) as IList;

			IList memberValue = ReflectionHelpers.GetMemberValue(targetMemberInfo, targetObject) as IList;
			if(memberValue == null)
			{
				// Needs a public parameterless constructor on the member's declared type, which
				// must not be an interface.
				memberValue = Activator.CreateInstance(ReflectionHelpers.GetMemberType(targetMemberInfo)) as IList;
			}

			for(int i = 0; i < backupObjectValue.Count; i++)
			{
				// Elements are appended in source order, so with sources A [1,2] and B [2] the
				// result is [1,2,2].
				memberValue.Add(backupObjectValue[i]);
			}

			// Written back even when the list already existed, which covers members whose getter
			// returns a new instance.
			ReflectionHelpers.SetMemberValue(targetMemberInfo, targetObject, memberValue);
		}
		#endregion
	}

	public class DictionaryAggregatePropertyInitializer : PropertyInitializer
	{
		#region Properties
		public override bool AllowProcessingFromMultipleSourceObjects => true;
		#endregion

		#region Methods
		/// <summary>Adds all elements of provided back-up dictionary to each other and stores it in target object</summary>
		public override void ProcessProperty(object sourceObject, MemberInfo sourceMemberInfo, object targetObject, MemberInfo targetMemberInfo)
		{
			IDictionary backupObjectValue = ReflectionHelpers.GetMemberValue(sourceMemberInfo, sourceObject) as IDictionary;

			IDictionary memberValue = ReflectionHelpers.GetMemberValue(targetMemberInfo, targetObject) as IDictionary;
			if(memberValue == null)
			{
				memberValue = Activator.CreateInstance(ReflectionHelpers.GetMemberType(targetMemberInfo)) as IDictionary;
			}

			foreach (var key in backupObjectValue.Keys)
			{
				// IDictionary.Add throws on a key that an earlier source already added, so keys
				// must be unique across all sources.
				memberValue.Add(key, backupObjectValue[key]);
			}

			ReflectionHelpers.SetMemberValue(targetMemberInfo, targetObject, memberValue);
		}
		#endregion
	}

	/// <summary>
	/// Allows to use back-up object member instance value directly as value of target object member
	/// No duplication of instance is made with this service
	/// </summary>
	public class ReferenceCopyPropertyInitializer : PropertyInitializer
	{
		#region Properties
		public override bool AllowProcessingFromMultipleSourceObjects => false;
		#endregion

		#region Methods
		/// <summary>Assigns instance of back-up member value to target member without copying the instance</summary>
		public override void ProcessProperty(object sourceObject, MemberInfo sourceMemberInfo, object targetObject, MemberInfo targetMemberInfo)
		{
			// The target shares the source instance, so later changes on either side show up on
			// both.
			ReflectionHelpers.SetMemberValue(targetMemberInfo, targetObject, ReflectionHelpers.GetMemberValue(sourceMemberInfo, sourceObject));
		}
		#endregion
	}
}
