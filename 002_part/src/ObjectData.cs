/*
 * Holds a position, scale, texture and name for one object.
 */
using UnityEngine;

class ObjectData
{
    public Vector3 pos;
    public Vector3 scale;
    public Texture2D texture;
    public string name;
}
