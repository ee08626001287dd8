/*
 * Copies a Vector3's three components into public float fields of a serializable class and
 * rebuilds a Vector3 with ToVector3; the parameterless constructor gives zero.
 */
using System;
using UnityEngine;

[System.Serializable]
public class Vector3Serializable
{
  public float x;
  public float y;
  public float z;

  public Vector3Serializable() {
    x = 0;
    y = 0;
    z = 0;
  }

  public Vector3Serializable(Vector3 v) {
    x = v.x;
    y = v.y;
    z = v.z;
  }

  public Vector3Serializable(float x, float y, float z) {
    this.x = x;
    this.y = y;
    this.z = z;
  }

  public Vector3 ToVector3()
  {
    return new Vector3(x, y, z);
  }
}
