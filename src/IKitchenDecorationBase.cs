/*
 * Decoration data: ID, LocKey, settable price, read-only real price and texture name.
 */
using UnityEngine;

public interface IKitchenDecorationBase
{
    int ID { get; set; }

    string LocKey { get; set; }

    int Price { get; set; }

    int RealPrice { get; }

    string TextureName { get; }
}
