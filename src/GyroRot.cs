using System.Linq;
using UnityEngine;

public class GyroRot : MonoBehaviour
{
  Quaternion accepted = Quaternion.identity;


  public float MAX_SPIN = 10;
  public float MIN_ANGLE = 1; // This gives an amount of error tolerance between the starting angle 

  // Sympathic scale
  public float SYMPATHIC_Z_SCALE = .9f;
  // The amount that the raw accelerometer orientation will "pull" of the goal
  public float SPRING_HORZ_MOVE = 0.05f;
  public float SPRING_ACCEL = 0.1f;
  // Amount of movement
  public float SPRING_MOVE = 0.1f;
  public float SPRING_RETURN = 0.07f;

  bool firstUpdate = true;

  /// <summary>
  /// Runs on the physics step rather than per rendered frame, so the spring factors apply at a
  /// fixed rate regardless of frame rate.
  /// </summary>
  void FixedUpdate()
  {
    // if not playing
    if (MainGameScreen.Instance == null) return;

    // Calculate the current rotation off the accelerometer
    Vector3 accel = Input.acceleration;
    Quaternion accelRot = Quaternion.FromToRotation(accel.normalized, Vector3.forward);

    // Seed the algorithm
    if (firstUpdate) {
      // The first reading becomes the rest pose, so the board starts flat in whatever way the
      // device is held.
      accepted = accelRot;
      firstUpdate = false;
      return;
    }

    // Consider the difference in accelerometer rotation between frames
    float accelDelta = Quaternion.Angle(accepted, accelRot);

    // Calculate the difference in accelerometer rotation
    Quaternion accDelta = Quaternion.FromToRotation(accepted * Vector3.forward, accelRot * Vector3.forward);

    // Only the dominant x or y component of the rotation is kept; the rest is treated as
    // noise from the hand holding the device, so the z component is zeroed out.

    Vector3 euler = accDelta.eulerAngles;
    euler = new Vector3(Mathf.DeltaAngle(0, euler.x), Mathf.DeltaAngle(0, euler.y), euler.z);
    // Euler angles are in 0..360, so they are wrapped to -180..180 before this
    // comparison; the dead zone and clamp below then judge the rebuilt rotation by its true angle.
    if (Mathf.Abs(euler.x) > Mathf.Abs(euler.y))
      euler = new Vector3(euler.x, 0, 0);
    else
      euler = new Vector3(0, euler.y, 0);

    accDelta = Quaternion.Euler(euler);

    // Give a dead zone makes it easier to return to the origin
    if (Quaternion.Angle(Quaternion.identity, accDelta) < MIN_ANGLE)
      accDelta = Quaternion.identity;

    // provide a maximum angle of spin
    // calculate the angle of the goal delta
    float deltaAngle = Quaternion.Angle(Quaternion.identity, accDelta);
    // Lerping from identity by MAX_SPIN / deltaAngle scales the tilt down along its own axis, e.g.
    // 25 degrees with MAX_SPIN 10 gives a factor of 0.4.
    if (deltaAngle > MAX_SPIN) {
      // if above, just create the max size for that direction
      accDelta = Quaternion.Lerp(Quaternion.identity, accDelta, MAX_SPIN / deltaAngle);

    }

    Quaternion current = transform.localRotation;

    // if the goal angle is greater than the current angle,
    // use the move spring, else use the return spring
    float springRot = Quaternion.Angle(current, accDelta);
    float zeroAngle = Quaternion.Angle(Quaternion.identity, current);
    float spring;

    // Moving further from rest uses the move springs; heading back toward rest uses SPRING_RETURN.
    if (deltaAngle > zeroAngle) {
      if (Mathf.Abs(euler.y) > 0)
        spring = SPRING_HORZ_MOVE;
      else
        spring = SPRING_MOVE;
    }
    else
      spring = SPRING_RETURN;

    transform.localRotation = Quaternion.Lerp(current, accDelta, spring);

    // scale the object along the z axis according to how far it is rotated

    float cringeAngle = Quaternion.Angle(Quaternion.identity, transform.localRotation);
    // At rest the z scale is 1 and at MAX_SPIN it reaches SYMPATHIC_Z_SCALE; Mathf.Lerp clamps the
    // ratio, so larger angles stay at that scale.
    float zRatio = cringeAngle / MAX_SPIN;
    transform.localScale = new Vector3(1, 1, Mathf.Lerp(1, SYMPATHIC_Z_SCALE, zRatio));

    // move the accepted rotation towards the accelerometer rotation when it changed
    if (accelDelta > .001f) {

      // The rest pose slowly follows the device, so a held tilt fades back to flat over time.
      accepted = Quaternion.Lerp(accepted, accelRot, SPRING_ACCEL);
    }
  }
}
