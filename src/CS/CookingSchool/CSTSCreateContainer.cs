/*
 * A setup step that has the objects factory create container idToCreate at the spawn position,
 * with unit scale and no rotation, then runs its OnCreate.
 */
using UnityEngine;

namespace CS.CookingSchool
{
    public class CSTSCreateContainer : MonoBehaviour, ICookSchoolTaskSetupElement
    {
        public int idToCreate;

        public Transform spawn;

        public void Apply()
        {
            Game.KitchenServices.ObjectsFactory.CreateContainer(idToCreate, spawn.position, Vector3.one, Quaternion.identity).OnCreate(null);
        }
    }
}
