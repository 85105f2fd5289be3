using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lays the road ahead of the car as rows along the world axes: the first heads along z, then each
/// turns, sideways to the left or right at random and forward again. Index 0 is always the car's
/// current row; CornerPassed drops it and lays one more row at the far end.
/// </summary>
public class TrackGenerator : MonoBehaviour {

    public int rowCount = 5;
    public float minRowLength = 20f;
    public float maxRowLength = 40f;
    public float roadWidth = 6f;

    private const float wallThickness = 1f;
    private const float wallHeight = 2f;

    private List<Vector3> directions = new List<Vector3>();
    private List<Vector3> rowStarts = new List<Vector3>();
    private List<List<GameObject>> rowObjects = new List<List<GameObject>>();
    private Vector3 nextStart;
    private Vector3 nextDirection = Vector3.forward;

    private void Awake() {
        nextStart = transform.position;
        for (int i = 0; i < rowCount; i++) {
            AddRow();
        }
    }

    public Vector3 GetDirections(int i) {
        return directions[i];
    }

    /// <summary>
    /// The start for row 0, else the middle of the corner square that ends row i-1, which lies on
    /// the centre lines of both rows.
    /// </summary>
    public Vector3 GetRowStartPosition(int i) {
        return rowStarts[i];
    }

    public void CornerPassed() {
        foreach (GameObject go in rowObjects[0]) {
            Destroy(go);
        }
        rowObjects.RemoveAt(0);
        directions.RemoveAt(0);
        rowStarts.RemoveAt(0);
        AddRow();
        GameManager.instance.CornerPassed();
    }

    /// <summary>
    /// A row is its two side walls and the corner square at its end: a "Corner" trigger, a wall
    /// beyond it and a wall on the side away from the next row. The first row is closed behind the
    /// start.
    /// </summary>
    private void AddRow() {
        bool first = rowStarts.Count == 0;
        Vector3 dir = nextDirection;
        if (dir.z != 0) {
            nextDirection = Vector3.right * (Random.Range(0, 2) * 2 - 1);
        } else {
            nextDirection = Vector3.forward;
        }
        Vector3 side = new Vector3(dir.z, 0, dir.x);
        float half = roadWidth / 2f;
        float outer = half + wallThickness;
        Vector3 start = nextStart;
        Vector3 end = start + dir * Random.Range(minRowLength, maxRowLength);
        // Rows after the first begin at the edge of the corner square they leave from.
        Vector3 from = start + dir * (first ? -half : half);

        List<GameObject> objects = new List<GameObject>();
        objects.Add(Block(from + side * half, end - dir * half + side * outer, "Wall", false));
        objects.Add(Block(from - side * half, end - dir * half - side * outer, "Wall", false));
        objects.Add(Block(end - (dir + side) * half, end + (dir + side) * half, "Corner", true));
        objects.Add(Block(end + dir * half - side * outer, end + dir * outer + side * outer, "Wall", false));
        objects.Add(Block(end - dir * half - nextDirection * half, end + dir * half - nextDirection * outer, "Wall", false));
        if (first) {
            objects.Add(Block(from - side * outer, from + side * outer - dir * wallThickness, "Wall", false));
        }

        directions.Add(dir);
        rowStarts.Add(start);
        rowObjects.Add(objects);
        nextStart = end;
    }

    /// <summary>
    /// A box between two opposite ground corners, standing on the track.
    /// </summary>
    private GameObject Block(Vector3 a, Vector3 b, string tag, bool trigger) {
        GameObject go = new GameObject(tag);
        go.tag = tag;
        go.transform.position = (a + b) / 2f + Vector3.up * (wallHeight / 2f);
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.size = new Vector3(Mathf.Abs(a.x - b.x), wallHeight, Mathf.Abs(a.z - b.z));
        box.isTrigger = trigger;
        return go;
    }
}
