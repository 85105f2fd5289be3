using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sits on a wheel mount. While emit is on, the wheel lays a mark on the ground where it stands
/// each frame; the marks are kept as points for a renderer to draw.
/// </summary>
public class Skidmark : MonoBehaviour {

    public bool emit;

    private List<Vector3> marks = new List<Vector3>();

    public List<Vector3> Marks {
        get { return marks; }
    }

    private void Update() {
        if (emit) {
            Vector3 point = transform.position;
            point.y = 0;
            marks.Add(point);
        }
    }
}
