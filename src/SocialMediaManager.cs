/*
 * Singleton that gives other code access to a TwitterData reference.
 */
using UnityEngine;
using LanleTix;

public class SocialMediaManager : Singleton<SocialMediaManager>
{
    public TwitterData TwitterData;
}
