/*
 * MonoBehaviour whose Start and Update contain no code.
 */
using UnityEngine;

namespace Shelter
{
	public class SeedlingGrowing : MonoBehaviour
	{
		void Start()
		{
		}

		void Update()
		{

		}
	}
}
