using UnityEngine;
using System;
using Newtonsoft.Json;
using Random = System.Random;
using static FridgeMagnet;
using LanleTix;

/// <summary>
/// Add script to object to mark it as a fridge magnet
/// </summary>
/// 
public class FridgeMagnet : Magnet
{

	private string achievement;
	private Texture tex;
	
	
}
