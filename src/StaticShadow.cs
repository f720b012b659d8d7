/*
 * Builds a flat quad mesh in Awake as a child GameObject that uses the shared shadow material and
 * this object's layer. Each OnEnable places it either relative to this transform or at a fixed
 * world height, then copies this rotation. Hide deactivates it until the next enable.
 * CreateShadowQuad is public and builds a centered grid mesh of any segment count.
 */
using UnityEngine;

public class StaticShadow : MonoBehaviour 
{
	public Material shadowMaterial;
	/// <summary>
	/// Quad size in world units along X and Z; Awake passes them as the width and length of a
	/// horizontal quad.
	/// </summary>
	public float width, height;
	/// <summary>
	/// World Y given to the shadow when placeAtBottom is false.
	/// </summary>
	public float globalHeight;

	private GameObject shadowGO;
	
	
	private void Awake()
	{
		// One segment each way gives four vertices and two triangles. Unity calls Awake before the
		// first OnEnable, so the quad exists when it is placed.
		shadowGO = CreateShadowQuad(1, 1, width, height, Orientation.Horizontal);
		shadowGO.transform.parent = transform;
		shadowGO.name = "StaticShadow";
		
		shadowGO.renderer.sharedMaterial = shadowMaterial;
		shadowGO.layer = gameObject.layer;
	}
	
	public bool placeAtBottom = false;
	public float bottomOffset = 0.1f;
	public Vector3 offset;
	
	private void OnEnable()
	{
		if (shadowGO != null)
		{
			if (placeAtBottom)
			{
				shadowGO.transform.localScale = Vector3.one;
				shadowGO.transform.localPosition = new Vector3(0, 0, 0);
				// Translate defaults to the shadow's own axes, using whatever rotation it has
				// before this call copies the parent's.
				shadowGO.transform.Translate(new Vector3(offset.x, bottomOffset, offset.z));
			}
			else
			{
				// World X and Z follow this object, while Y stays fixed at globalHeight.
				shadowGO.transform.position = new Vector3(transform.position.x, globalHeight, transform.position.z);
				shadowGO.transform.Translate(offset);
			}
			shadowGO.transform.rotation = this.transform.rotation;
		}
		
		shadowGO.SetActive(true);
	}  
	
	public void Hide()
	{
		if(shadowGO != null)
			shadowGO.SetActive(false);
	}       
		
	
	public GameObject CreateShadowQuad(int widthSegments, int lengthSegments, float width, float length, Orientation orientation) 
	{
	    // Each side gets at least one segment; at 254 the grid has 255 by 255 = 65025 vertices.
	    widthSegments = Mathf.Clamp( widthSegments, 1, 254 );
	    lengthSegments = Mathf.Clamp( lengthSegments, 1, 254 );
	    
	    // Create a new plane game object.
	    var go = new GameObject();
	    var meshFilter = (MeshFilter)go.AddComponent(typeof(MeshFilter));
	    go.AddComponent(typeof(MeshRenderer));
	    
	    // Create a new mesh and set its name to that of the game object.
	    Mesh mesh = new Mesh();
	    mesh.name = go.name;
	    
	    Vector2 meshOffset;
	    string directionOverride;
	    
	    var widthSegments1 = widthSegments + 1;
	    var lengthSegments1 = lengthSegments + 1;
	    // There is one more vertex row and column than segments: 2 by 3 segments give 3 by 4 = 12
	    // vertices and 2*3*6 = 36 indices.
	    var numTriangles = widthSegments * lengthSegments * 6;
	    var numVertices = widthSegments1 * lengthSegments1;
	    // prepare our temp arrays to work with before creating the mesh
	    var vertices = new Vector3[numVertices];
	    var uvs = new Vector2[numVertices];
	    var triangles = new int[numTriangles];
		
	    // Set this up like a center point for the mesh instead of thinking of it in terms of a triangle
	    meshOffset = Vector2.zero; 
	    directionOverride = "C";
		
	    var uvFactorX = 1.0f/widthSegments;
	    var uvFactorY = 1.0f/lengthSegments;
		
		var scaleX = width/widthSegments;
		var scaleZ = length/lengthSegments;
		
		var count = 0;
		
		// Place our vertices in a grid pattern
		for( var z = 0.0f; z < lengthSegments1; z++) 
		{
			for( var x = 0.0f; x < widthSegments1; x++) 
			{
			    // Subtracting half the size centers the quad on its pivot: width 2 with one
			    // segment puts X at -1 and 1. Horizontal lies in the XZ plane, otherwise in XY.
			    if(orientation == Orientation.Horizontal)
			    {
			        // Horizontal
			        vertices[count] = new Vector3(((x*scaleX) - width/2) - meshOffset.x, 0.0f, z*scaleZ - length/2 - meshOffset.y);
			    } 
			    else 
			    {
			        // Vertical
			        vertices[count] = new Vector3(((x*scaleX) - width/2) - meshOffset.x, z*scaleZ - length/2 - meshOffset.y, 0.0f);    
			    }
			        
			    uvs[count++] = new Vector2(x*uvFactorX, z*uvFactorY);
			}
		}
		
		// Now build the quad triangles
		count = 0;
		for( var segmentsZ = 0; segmentsZ < lengthSegments; segmentsZ++) 
		{
			for( var segmentsX = 0; segmentsX < widthSegments; segmentsX++) 
			{
				// Each cell uses its corner index i, the vertex above it at i + widthSegments1,
				// and i + 1. For a 1 by 1 grid the triangles are 0,2,1 and 2,3,1.
				triangles[count] = (segmentsZ * widthSegments1) + segmentsX;
				triangles[count + 1] = ((segmentsZ + 1) * widthSegments1) + segmentsX;
				triangles[count + 2] = (segmentsZ * widthSegments1) + segmentsX + 1;
				                      
				triangles[count + 3] = ((segmentsZ + 1) * widthSegments1) + segmentsX;
				triangles[count + 4] = ((segmentsZ + 1) * widthSegments1) + segmentsX + 1;
				triangles[count + 5] = (segmentsZ * widthSegments1) + segmentsX + 1;
				count += 6;
			}
		}
 
		// And now rebuild our mesh object with new calculations
		mesh.vertices = vertices;
		mesh.uv = uvs;
		mesh.triangles = triangles;
		mesh.RecalculateNormals();
		meshFilter.mesh = mesh;
		mesh.RecalculateBounds();
	    return go;     
	}       
	
	
}
