/*
 * Destroys every listed GameObject, going from the last to the first. It then empties the list, so
 * a second Apply finds nothing to destroy.
 */
namespace CS.CookingSchool
{
    using System.Collections.Generic;
    using UnityEngine;
    
    public class CookSchoolRemoveObject : MonoBehaviour
    {
        [SerializeField] List<GameObject> objectToRemove;
        
        public void Apply()
        {
            for (int i = objectToRemove.Count-1; i>=0; i--)
            {
                Destroy(objectToRemove[i]);
            }
            objectToRemove.Clear();
        }
    }
}
