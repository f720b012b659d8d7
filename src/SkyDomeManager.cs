/*
 * Builds a hemisphere sky dome mesh at start and keeps it centred on a camera. Each latitude ring
 * holds two half-circles of vertices with separate texture mapping: one half maps onto the lower
 * half of the texture, the other onto the upper half, both meeting at v = 0.5 at the zenith.
 * Update pins the position to followCamera and the yaw to initialRotation, so the dome moves with
 * the camera but never turns with it.
 */
using UnityEngine;

public class SkyDomeManager : MonoBehaviour {
    public float radius;
    public int divisionsAround;
    public int divisionsUp;
    public GameObject followCamera;
    public int initialRotation;
    public float YScale = .7f;
    void Start () {
        // Rounds an odd count down to even, e.g. 7 becomes 6 and 8 stays 8, so the circle splits
        // into equal halves.
        divisionsAround = (divisionsAround | 1)-1;
        // Each ring has two halves of halfDivisions + 1 vertices; with 8 around and 5 up that is
        // 10 per ring and 50 in all.
        Vector3[] vertices = new Vector3[(divisionsUp) * (divisionsAround+2)];
        Vector3[] normals = new Vector3[vertices.Length];
        Vector2[] uvs = new Vector2[vertices.Length];
        // Insets u from both texture edges by 0.5/128.
        float texOffset = 0.5f / 128f;
        float texLeft = texOffset;
        float texRight = 1f - texOffset;
        int halfDivisions = divisionsAround / 2;

        int index = 0;

        for (int dvUp = 0; dvUp < divisionsUp; dvUp++) {
            for (int dvAround = 0; dvAround < halfDivisions + 1; dvAround++) {
                // angleUp runs from 0 at the zenith to PI/2 at the horizon.
                float angleUp = Mathf.PI / 2f * dvUp / (divisionsUp - 1);
                float angle = Mathf.PI * dvAround / halfDivisions;
                Vector3 norm = new Vector3(Mathf.Sin(angleUp) * Mathf.Cos(angle), Mathf.Cos(angleUp), Mathf.Sin(angleUp) * Mathf.Sin(angle));
                vertices[index] = norm * radius;
                // Normals point inwards, towards the dome's centre.
                normals[index] = -norm;
                uvs[index] = new Vector2(Mathf.Lerp(texLeft, texRight, 1f * dvAround / halfDivisions), 0.5f - 0.5f * dvUp / (divisionsUp - 1f));
                index++;
            }
            // The second half starts again at angle PI, duplicating the first half's last vertex
            // with u reversed and v mirrored.
            for (int dvAround = 0; dvAround < halfDivisions + 1; dvAround++) {
                float angleUp = Mathf.PI / 2f * dvUp / (divisionsUp - 1);
                float angle = Mathf.PI + Mathf.PI * dvAround / halfDivisions;
                Vector3 norm = new Vector3(Mathf.Sin(angleUp) * Mathf.Cos(angle), Mathf.Cos(angleUp), Mathf.Sin(angleUp) * Mathf.Sin(angle));
                vertices[index] = norm * radius;
                normals[index] = -norm;
                uvs[index] = new Vector2(Mathf.Lerp(texRight, texLeft, 1f * dvAround / halfDivisions), 0.5f + 0.5f * dvUp / (divisionsUp - 1f));
                index++;
            }
        }
        


        int[] triangles = new int[(divisionsUp - 1) * (divisionsAround + 1) * 6];

        int triIndex = 0;
        int x = 0;
        for (int y = 0; y < divisionsUp - 1; y++) {
            int rowStart = x;
            int rowStart1 = x + (divisionsAround + 2);
            int rowStart2 = rowStart1+1;
            int rowStart3 = x + 1;
            // Each step emits a quad as two triangles joining this ring to the next, which starts
            // divisionsAround + 2 indices later.
            for (int row = 0; row < halfDivisions; row++) {
                triangles[triIndex++] = rowStart;
                triangles[triIndex++] = rowStart1;
                triangles[triIndex++] = rowStart2;
                triangles[triIndex++] = rowStart2;
                triangles[triIndex++] = rowStart3;
                triangles[triIndex++] = rowStart;
                rowStart++;
                rowStart1++;
                rowStart2++;
                rowStart3++;
            }
            // Skips one index so no quad bridges the two duplicated vertices at angle PI.
            rowStart++;
            rowStart1++;
            rowStart2++;
            rowStart3++;
            for (int row = 0; row < halfDivisions; row++) {
                triangles[triIndex++] = rowStart;
                triangles[triIndex++] = rowStart1;
                triangles[triIndex++] = rowStart2;
                triangles[triIndex++] = rowStart2;
                triangles[triIndex++] = rowStart3;
                triangles[triIndex++] = rowStart;
                rowStart++;
                rowStart1++;
                rowStart2++;
                rowStart3++;
            }
            x+=divisionsAround + 2;
        }
        MeshFilter mf = (MeshFilter) this.GetComponent(typeof(MeshFilter));

        mf.mesh.vertices = vertices;
        mf.mesh.normals = normals;
        mf.mesh.uv = uvs;
        mf.mesh.triangles = triangles;

        transform.localScale = new Vector3(1, YScale, 1);
	}
    void Update() {
        
        transform.localEulerAngles = new Vector3(0, initialRotation, 0);
        transform.position = followCamera.transform.position;
    }
}
