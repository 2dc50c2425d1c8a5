/*
 * An empty component class with no fields or behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

public class Wasabi : MonoBehaviour
{}
