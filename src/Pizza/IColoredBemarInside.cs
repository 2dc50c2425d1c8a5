/*
 * Bemar contents that can also be tinted with a Color.
 */
using UnityEngine;

namespace Pizza {
    public interface IColoredBemarInside : IBemarInside
    {
        void SetColor(Color color);
    }
}
