/*
 * Each frame, forces the selected local position axes of this object to zero and leaves the other
 * axes as they are.
 */
using UnityEngine;

public class BlockLocalPos : MonoBehaviour
{
    private Vector3 startPos;
    public bool blockX;
    public bool blockY;
    public bool blockZ;

    void Start()
    {
        startPos = gameObject.transform.localPosition;
    }

    // Update is called once per frame
    void Update()
    {
        gameObject.transform.localPosition = new Vector3(
            blockX == true ? 0 : transform.localPosition.x,
            blockY == true ? 0 : transform.localPosition.y,
            blockZ == true ? 0 : transform.localPosition.z);
    }
}
