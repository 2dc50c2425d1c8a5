/*
 * Declares two attributes. The first can be placed several times on an enum, and each use names a
 * submenu covering an integer range from a minimum to a maximum. The second is a field-level
 * PropertyAttribute with no data, which Unity can pair with a custom property drawer.
 */
using System;

[AttributeUsage(AttributeTargets.Enum, AllowMultiple = true)]
public class EnumSubmenuAttribute : Attribute
{
    public string SubmenuName { get; private set; }
    public int SubmenuMinValue { get; private set; }
    public int SubmenuMaxValue { get; private set; }
    public EnumSubmenuAttribute(string submenuName, int submenuMinValue, int submenuMaxValue)
    {
        SubmenuName = submenuName;
        SubmenuMinValue = submenuMinValue;
        SubmenuMaxValue = submenuMaxValue;
    }
}

[AttributeUsage(AttributeTargets.Field)]
public class EnumSubmenuDrawerPropertyAttribute : UnityEngine.PropertyAttribute
{
    public EnumSubmenuDrawerPropertyAttribute() : base()
    {
    }
}
