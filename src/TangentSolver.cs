/*
 * Computes per-vertex tangents for a mesh from its positions, normals and UVs. Every triangle adds
 * its UV-based direction pair to its three vertices. Each vertex's sum is then made perpendicular
 * to its normal, and w gets a handedness sign. The mesh's normals must already be set, since they
 * are read, not computed.
 */
using UnityEngine;

public class TangentSolver {
	
	public static void Solve(Mesh mesh) {
		int[] triangles = mesh.triangles;
		Vector3[] normals = mesh.normals;
		Vector2[] uvs = mesh.uv;
		Vector3[] verts = mesh.vertices;
		
		long triCount = triangles.Length/3;
		long vertCount = verts.Length;
		
		Vector3[] tan1 = new Vector3[vertCount];
		Vector3[] tan2 = new Vector3[vertCount]; 
		
		Vector4[] tangents = new Vector4[vertCount];
		
		for(long a = 0; a < triCount * 3; a += 3) {
			long i1 = triangles[a];
			long i2 = triangles[a+1];
			long i3 = triangles[a+2];
			
			Vector3 v1 = verts[i1];
			Vector3 v2 = verts[i2];
			Vector3 v3 = verts[i3];
			
			Vector2 w1 = uvs[i1];
			Vector2 w2 = uvs[i2];
			Vector2 w3 = uvs[i3];
			
			float x1 = v2.x - v1.x;
			float x2 = v3.x - v1.x;
			float y1 = v2.y - v1.y;
			float y2 = v3.y - v1.y;
			float z1 = v2.z - v1.z;
			float z2 = v3.z - v1.z;
			
			float s1 = w2.x - w1.x;
			float s2 = w3.x - w1.x;
			float t1 = w2.y - w1.y;
			float t2 = w3.y - w1.y;
			
			// A triangle whose UVs have zero area gets r = 0, so it adds nothing instead of
			// dividing by zero.
			float divd = (s1 * t2 - s2 * t1);
			
			float r = divd == 0.0f ? 0.0f : 1.0f / divd;
			
			Vector3 sdir = new Vector3((t2 * x1 - t1 * x2) * r, (t2 * y1 - t1 * y2) * r,
			                           (t2 * z1 - t1 * z2) * r);
			Vector3 tdir = new Vector3((s1 * x2 - s2 * x1) * r, (s1 * y2 - s2 * y1) * r,
			                           (s1 * z2 - s2 * z1) * r);
			
			// Sums are not normalized per triangle, so larger triangles weigh more in shared
			// vertices.
			tan1[i1] += sdir;
			tan1[i2] += sdir;
			tan1[i3] += sdir;
			
			tan2[i1] += tdir;
			tan2[i2] += tdir;
			tan2[i3] += tdir;
		}
		
		for (long a = 0; a < vertCount; ++a)
		{
			Vector3 n = normals[a];
			Vector3 t = tan1[a];
			
			// Removes the normal component of the summed tangent, then normalizes; a vertex with
			// no contribution gets a zero tangent.
			Vector3 tangent = (t - n * Vector3.Dot(n, t)).normalized;
			tangents[a] = new Vector4(tangent.x, tangent.y, tangent.z);
	        
			// w is -1 where the UV layout is mirrored, judged against the summed bitangent, and 1
			// otherwise.
			tangents[a].w = (Vector3.Dot(Vector3.Cross(n, t), tan2[a]) < 0.0f) ? -1.0f : 1.0f;
		}
		
		mesh.tangents = tangents;
	}
}
