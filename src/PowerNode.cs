using UnityEngine;

public class PowerNode : MonoBehaviour
{
    public float rotateSpeed = 50.0f;

    // Update is called once per frame
    void Update()
    {
        // Rotation is scaled by frame time, so the speed is in degrees per second around Y.
        transform.Rotate(0, rotateSpeed * Time.deltaTime, 0);
    }
}
