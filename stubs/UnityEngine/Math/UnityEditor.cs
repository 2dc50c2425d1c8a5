// Stand-in for the Unity editor: the few editor calls there are do nothing in the player.
using System;

namespace UnityEditor
{

	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
	public sealed class MenuItem : Attribute
	{
		public string menuItem;
		public bool validate;
		public int priority;

		public MenuItem(string itemName) : this(itemName, false)
		{
		}

		public MenuItem(string itemName, bool isValidateFunction) : this(itemName, isValidateFunction, 1000)
		{
		}

		public MenuItem(string itemName, bool isValidateFunction, int priority)
		{
			menuItem = itemName;
			validate = isValidateFunction;
			this.priority = priority;
		}
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
	public class CustomEditor : Attribute
	{
		public CustomEditor(Type inspectedType)
		{
			this.inspectedType = inspectedType;
		}

		public CustomEditor(Type inspectedType, bool editorForChildClasses)
		{
			this.inspectedType = inspectedType;
			this.editorForChildClasses = editorForChildClasses;
		}

		public Type inspectedType { get; }
		public bool editorForChildClasses { get; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
	public sealed class CustomPropertyDrawer : Attribute
	{
		public CustomPropertyDrawer(Type type)
		{
			this.type = type;
		}

		public CustomPropertyDrawer(Type type, bool useForChildren)
		{
			this.type = type;
			this.useForChildren = useForChildren;
		}

		public Type type { get; }
		public bool useForChildren { get; }
	}
}
