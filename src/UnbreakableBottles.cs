/*
 * Adds no members to BasicPerk and is identified only by its type and ID.
 */
using UnityEngine;
using LanleTix;

public class UnbreakableBottles : BasicPerk
{
}
