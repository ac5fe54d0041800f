/*
 * Holds the shape settings a prop takes when it copies this object.
 */
using UnityEngine;

public class Object : MonoBehaviour
{
    public string id;
    public GameObject vfx;
    public float latitude;
    public Vector3 colliderDimensions;

}
