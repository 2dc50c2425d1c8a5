/*
 * Declares a Tool subtype that adds no members, so Tool supplies all its behaviour.
 */
using UnityEngine;
using DG.Tweening;


public class SpoonController : Tool
{  
}
