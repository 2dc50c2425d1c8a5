/*
 * A decoration item that also carries an integer ID.
 */
using UnityEngine;

public interface IProductDecorationItem : IDecorationItem
{
	int ID { get; }
}
