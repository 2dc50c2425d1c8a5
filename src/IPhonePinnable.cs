/*
 * Something that can be pinned to the phone, identified by an integer ID.
 */
using UnityEngine;

public interface IPhonePinnable
{
	int ID { get; }
}
