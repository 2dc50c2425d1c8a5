using UnityEngine;

/// <summary> Really big switch for IMovable objects </summary>
public enum ObjectType
{
	Product,
	ProductPart,
	Container = 10,
	Stack,
	MovableTool = 20,
	BoxOfStuff = 30,
	WorkStand = 40,
	UniqueClickable = 50,
	DummyMovable = 60
}
