/*
 * Lets an object supply a CakeCoveringDefinition through one GetInstance call.
 */
using Baking;
using UnityEngine;

public interface ICakeCoveringInstantable
{
    CakeCoveringDefinition GetInstance();
}
