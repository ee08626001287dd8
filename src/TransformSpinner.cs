/*
 * Spins the object clockwise around z at a rate set by Speed.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
public class TransformSpinner : MonoBehaviour {
    private Quaternion q;
    public float Speed = 20.0f;
    void Awake()
    {
        q = Quaternion.Euler(0,0,-10);
    }
    void Update()
    {
        this.q = Quaternion.Euler(0, 0, this.transform.eulerAngles.z - 20);
        // Each frame eases toward 20 degrees past the current angle, and Lerp clamps its factor at
        // 1.
        transform.rotation = Quaternion.Lerp(transform.rotation, q, Time.deltaTime * Speed);
    }
}
