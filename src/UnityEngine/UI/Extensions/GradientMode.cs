/*
 * Whether a gradient is applied globally or locally.
 */
using UnityEngine;
	
namespace UnityEngine.UI.Extensions
{
	public enum GradientMode { Global, Local }
}
