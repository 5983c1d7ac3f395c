using System;
using UnityEngine;

/// <summary>
/// A Quaternion that plain serializers can store; converts to and from Quaternion implicitly.
/// </summary>
[Serializable]
public struct SerializableQuaternion
{
    public float x;
    public float y;
    public float z;
    public float w;

    public SerializableQuaternion(float x, float y, float z, float w)
    {
        this.x = x;
        this.y = y;
        this.z = z;
        this.w = w;
    }

    public static implicit operator Quaternion(SerializableQuaternion value)
    {
        return new Quaternion(value.x, value.y, value.z, value.w);
    }

    public static implicit operator SerializableQuaternion(Quaternion value)
    {
        return new SerializableQuaternion(value.x, value.y, value.z, value.w);
    }
}
