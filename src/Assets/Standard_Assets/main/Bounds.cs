/*
 * Holds a box's start corner and size, plus two corners derived from them.
 */
using UnityEngine;

public class Bounds {
    public readonly Vector3 offset1;
    public readonly Vector3 size;
    public readonly Vector3 end;
    public readonly Vector3 offset2;

    public Bounds(Vector3 start, Vector3 size) {
        this.offset1 = start;
        this.size = size;
        this.end = start + size;
        // Start (0,0,0) with size (2,2,2) gives end (2,2,2) and offset2 (1,1,1).
        this.offset2 = end - new Vector3(1, 1, 1);
    }
}
