using UnityEngine;
using System;
using GamingIsLove.Makeover;
using Newtonsoft.Json;
using Random = System.Random;
using static FridgeMagnet;
using GUIFridgeMagnetRelated;
using LanleTix;
using static WISFE;

/// <summary>
/// Add script to object to mark it as a fridge magnet
/// </summary>
/// 
public class FridgeMagnet : Magnet
{

	private string achievement;
	private Texture tex;
	
	
}
