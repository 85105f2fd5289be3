using UnityEngine;

/// <summary>
/// Follows the player from behind and above while chase is on, turned toward the coming corner.
/// On a crash GameManager stops the chase and shakes the view, and CarController turns it to the
/// crash.
/// </summary>
public class ChaseCamera : MonoBehaviour {

    public Transform target;
    public bool chase = true;
    public float distance = 10f;
    public float height = 12f;
    public float turnSpeed = 120f;

    private Quaternion view = Quaternion.identity;
    private Quaternion targetView = Quaternion.identity;
    private float shakeTime;
    private float shakeStrength;
    private Vector3 shakeOffset;

    /// <summary>
    /// Looks halfway between the current row and the next one, so the coming corner is in view.
    /// </summary>
    public void RotateCam(Vector3 currentDirection, Vector3 nextDirection) {
        targetView = Quaternion.LookRotation(currentDirection + nextDirection, Vector3.up);
    }

    public void Shake(float duration, float strength) {
        shakeTime = duration;
        shakeStrength = strength;
    }

    public void LookAtThisPos(Vector3 point) {
        transform.rotation = Quaternion.LookRotation(point - transform.position, Vector3.up);
    }

    private void LateUpdate() {
        transform.position -= shakeOffset;
        shakeOffset = Vector3.zero;
        if (chase) {
            view = Quaternion.RotateTowards(view, targetView, turnSpeed * Time.deltaTime);
            transform.position = target.position + view * new Vector3(0, height, -distance);
            transform.rotation = Quaternion.LookRotation(target.position - transform.position, Vector3.up);
        }
        if (shakeTime > 0) {
            shakeTime -= Time.deltaTime;
            shakeOffset = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f)) * shakeStrength;
            transform.position += shakeOffset;
        }
    }
}
