/*
 * Builds and stitches the mesh for one straight road piece between two points, p1 and p2.
 * AddNeighbour is called for the other pieces that share an endpoint, and it keeps, per end, the
 * neighbour that continues most straight. GenerateGameObject makes a pooled object with one quad
 * per road layer, or reuses the cached mesh. ConnectNeighbours then moves the end vertices of both
 * pieces onto a shared cut line through the hinge point and refreshes both meshes. A reference
 * count decides when Dispose raises the static event, frees the mesh and returns the object to the
 * pool.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;
using UnityObject = UnityEngine.Object;

public class RoadPieceGameObject : Segment
{
	public delegate void OnSegmentDisposed(RoadPieceGameObject segKey);

	/// <summary>
	/// Raised by Dispose only when maptileRefCount reaches exactly zero.
	/// </summary>
	public static event OnSegmentDisposed On_SegmentDisposed;

	//Private static final fields
	private const float MAX_TURN_ANGLE = 160f;

	/// <summary>
	/// Set by SetVertexPositions once that end's vertices have been moved onto a joint; Processed
	/// needs both, and Dispose clears both.
	/// </summary>
	private bool P2Processed;
	private bool P1Processed;

	public bool				skip = false;

	public RoadPieceGameObject 		mirrorSegment;

	/// <summary>
	/// p1DirVector points from p1 to p2 and p2DirVector the reverse; the GetDirectionVec helpers
	/// choose between them by endpoint.
	/// </summary>
	Vector3 p1DirVector;
	Vector3 p2DirVector;

	/// <summary>
	/// Starting at MAX_TURN_ANGLE means a neighbour is kept only if its angle is under 160 degrees.
	/// </summary>
	private float 			minP1Angle 		= MAX_TURN_ANGLE;
	private float 			minP2Angle 		= MAX_TURN_ANGLE;
	public 	float 			length;
	private float 			width;
	/// <summary>
	/// World length covered by one texture repeat along the road; set in GenerateGameObject and
	/// used for every v coordinate.
	/// </summary>
	private float 			lenTexScale;

	//GameObject fields
	public 	GameObject 		goMain;

	/// <summary>
	/// Local-space vertex copy that Connect edits and UpdateMesh pushes into the mesh; each road
	/// layer owns a block of 4.
	/// </summary>
	Vector3[] 		vertices;
	Vector2[] 		uvs;

	private MeshFilter 	meshFilter;

	private Mesh 		cachedMesh;

	private bool 		addCollider 	= false;// assume collider is already there

	//Custom

	static  Camera 		cam;
	static Camera 			lastUsedCam;
	
	public  int 			maptileRefCount = 0;

	//RoadPieceGameObject neighbours
	RoadPieceGameObject largestP1Neighbour = null;
	RoadPieceGameObject largestP2Neighbour = null;

	private RoadLayerDef[] roadLayers;
	
	//for debugging
	private string displayText;

	/// <summary>
	/// Only the direction vectors and length are derived here; no mesh exists until
	/// GenerateGameObject.
	/// </summary>
	public RoadPieceGameObject (Vector3 p1, Vector3 p2, string displayText) : base (p1, p2)
	{
		this.p1DirVector = p2 - p1;
		this.p2DirVector = p1 - p2;
		
		this.length = (p2 - p1).magnitude;
		
		this.displayText 	= displayText;
		cachedMesh			= null;
	}

	public string DisplayText
	{
		get
		{
			return displayText;
		}
	}

	public override string ToString ()
	{
		return (TASingleton<DebugManager>.Instance.enableNameFormatting ? "P1[" + p1 + "]-P2[" + p2 + "] (" + displayText + ")" : "RoadPiece");
	}

	/// <summary>
	/// Returns the vector that leaves the given endpoint along this piece; any point other than p1
	/// is treated as p2.
	/// </summary>
	private Vector3 GetDirectionVecFrom(Vector3 fromv)
	{
		if (fromv == p1) 
			return p1DirVector;
		
		return p2DirVector;
	}

	/// <summary>
	/// Returns the vector that runs along this piece toward the given endpoint; any point other
	/// than p1 is treated as p2.
	/// </summary>
	private Vector3 GetDirectionVecTo(Vector3 tov)
	{
		if (tov == p1) 
			return p2DirVector;
		
		return p1DirVector;
	}
	
	public void Dispose()
	{
		// If Dispose is called more often than the count was raised, the count drops below zero
		// and the cleanup block never runs again.
		maptileRefCount--;
		
		if (maptileRefCount == 0)
		{
			On_SegmentDisposed(this);
			
			DestroyMesh();
			
			cachedMesh = null;
			
			GameServerProxy.getPoolManager().returnGameObject(goMain);
			
			// Clearing the flags lets the piece be stitched again after it is regenerated.
			P1Processed = false;
			P2Processed = false;
		}
	}
	
	private bool PointProcessed(Vector3 hingePoint)
	{
		if (hingePoint == p1)
			return P1Processed;
		
		return P2Processed;
	}

	public bool Processed()
	{
		return P1Processed && P2Processed;
	}
	
	//Public methods
	public void AddNeighbour(RoadPieceGameObject neighbour)
	{
		// A neighbour sharing p1 is tested first, so one that touches both endpoints is only
		// recorded at p1; one touching neither is ignored.
		if (neighbour.p1 == p1 || neighbour.p2 == p1) 
			AddP1Neighbour(neighbour);
		else if(neighbour.p1 == p2 || neighbour.p2 == p2) 
			AddP2Neighbour(neighbour);
	}
	
	private void AddP1Neighbour(RoadPieceGameObject neighbour)
	{
		// Compares the neighbour's direction away from the hinge with this piece's direction into
		// it, so 0 degrees is a straight continuation; a 90 degree corner gives 90.
		float angle = Vector3.Angle(neighbour.GetDirectionVecFrom(p1) , GetDirectionVecTo(p1));
		
		// Strict less-than keeps the earlier neighbour when two have the same angle.
		if (angle < minP1Angle)
		{
			minP1Angle = angle;
			largestP1Neighbour = neighbour;
		}
	}
	
	private void AddP2Neighbour(RoadPieceGameObject neighbour)
	{
		float angle = Vector3.Angle(neighbour.GetDirectionVecFrom(p2) , GetDirectionVecTo(p2));
		
		if (angle < minP2Angle)
		{
			minP2Angle = angle;
			largestP2Neighbour = neighbour;
		}
	}

	public RoadPieceGameObject GetNeighbour(Vector3 hingePoint)
	{
		if (hingePoint == p1)
			return largestP1Neighbour;
		
		return largestP2Neighbour;
	}
	
	private RoadPieceGameObject GetP1Neighbour()
	{
		return largestP1Neighbour;
	}

	private RoadPieceGameObject GetP2Neighbour()
	{
		return largestP2Neighbour;
	}
	
	public void GenerateGameObject(RoadLayerDef[] roadLayers, Material material, float width, int tilex, int tiley)
	{
		// With a cached mesh, only a fresh pooled object is set up; the widths and layers from the
		// first call stay in use.
		if (cachedMesh != null)
		{
			ReassignGameObject(tilex, tiley);
			return;
		}
		
		this.roadLayers = roadLayers;
		this.width = width;
		// Example: a 512-pixel-wide texture on a road 8 units wide gives 64, so a 128-unit piece
		// tiles the texture twice along its length.
		this.lenTexScale = material.mainTexture.width / width; 
		
		goMain = CreatePlane(
			1,
		   	1,
		   	width,
		   	length,
		   	length / lenTexScale,
		    Orientation.Horizontal,
		    roadLayers,
			tilex,
			tiley
		);
		
		goMain.renderer.material = material;
		goMain.GetComponent<SegmentGameObject>().segment = this;
		
		meshFilter = (MeshFilter)goMain.GetComponent("MeshFilter");
		
		vertices = meshFilter.mesh.vertices;
		
		goMain.transform.position = (p1 + p2) / 2;
		goMain.transform.rotation =  Quaternion.LookRotation(p1DirVector);
		// Keeping only the yaw makes local +z run level from p1 toward p2, so local z of -length/2
		// is the p1 end and +length/2 is the p2 end.
		goMain.transform.eulerAngles = new Vector3(0, goMain.transform.eulerAngles.y, 0);
		
		uvs = (Vector2[])meshFilter.mesh.uv;
	}

	Vector3[] FixLength(Vector3[] srcVertices)
	{
		Vector3[] result = new Vector3[srcVertices.Length];
		
		for (int layer = 0; layer < roadLayers.Length; layer++)
		{
			float length = this.length;//maintain increments for all layers
			
			int currIndex = layer * 4;
			for (float i = 0; i < 2; i++)
			{
				for (float j = 0; j < 2; j++)
				{
					result[currIndex] 	= 	new Vector3(srcVertices[currIndex].x, srcVertices[currIndex].y, i * length - this.length/2);
					
					currIndex++;
				}
			}
		}
		
		return result;
	}
	
	/// <summary>
	/// Per layer, the p1 end uses the bottom pair of vertices and the p2 end the top pair, matching
	/// the local z layout set in GenerateGameObject.
	/// </summary>
	private void SetVertexPositions(Vector3 hingePoint, Vector3[] posWorldLeft, Vector3[] posWorldRight)
	{
		if (hingePoint == p1)
		{
			SetVertexPos(RoadVertexPos.BottomLeft, posWorldLeft);
			SetVertexPos(RoadVertexPos.BottomRight, posWorldRight);
			
			P1Processed = true;
		}
		else 
		{
			SetVertexPos(RoadVertexPos.TopLeft, posWorldLeft);
			SetVertexPos(RoadVertexPos.TopRight, posWorldRight);
			
			P2Processed = true;
		}
	}

	private void SetVertexPos(RoadVertexPos vertexPos, Vector3[] posWorld)
	{
		int index = (int)vertexPos;

		if (goMain != null)
		{
			for (int i = 0; i < posWorld.Length; i++)
			{
				// World positions are turned into this object's local space; the i * 4 step moves
				// to the same corner in the next layer's block.
				vertices[index + i * 4] = goMain.transform.InverseTransformPoint(posWorld[i]);
			}
		}
	}
	
	/// <summary>
	/// Rebuilds v coordinates so texture density follows each edge's real length after the ends
	/// were moved. Per block, the bottom vertex lying further along z gets the z gap as its v and
	/// the other gets 0; each top vertex adds its edge length. Example with lenTexScale 64:
	/// bottom-left z -10, bottom-right z -12 give 2/64 and 0, and a 20-unit left edge ends at
	/// 22/64.
	/// </summary>
	private void FixUV()
	{
		for (int i = 0; i < uvs.Length; i+=4)
		{
			if (vertices[i].z < vertices[i+1].z)
			{
				uvs[i+1] = new Vector2(uvs[i+1].x, (vertices[i+1].z - vertices[i].z) / lenTexScale);
				uvs[i] = new Vector2(uvs[i].x, 0.0f);
			}
			else
			{
				uvs[i] = new Vector2(uvs[i].x, (vertices[i].z - vertices[i+1].z) / lenTexScale);
				uvs[i+1] = new Vector2(uvs[i+1].x, 0.0f);
			}
			
			uvs[i+2] = new Vector2(uvs[i+2].x, (vertices[i+2] - vertices[i]).magnitude / lenTexScale  + uvs[i].y);
			uvs[i+3] = new Vector2(uvs[i+3].x, (vertices[i+3] - vertices[i+1]).magnitude / lenTexScale  + uvs[i+1].y);
		}
	}

	Vector3[] GetVertexPosition(RoadVertexPos vertexPos, int layers)
	{
		Vector3[] vects = new Vector3[layers];
		
		int index = (int)vertexPos;
		
		for (int i = 0; i < layers; i++)
			vects[i] = goMain.transform.TransformPoint(vertices[index + i * 4]);
		
		return vects;
	}

	public void DestroyMesh()
	{
		if (meshFilter != null && meshFilter.mesh != null)
		{
			UnityObject.Destroy(meshFilter.mesh);
			meshFilter.mesh = null;
			
			meshFilter = null;
		}
		
		if (cachedMesh != null)
		{
			UnityObject.Destroy(cachedMesh);
			cachedMesh = null;
		}
	}
	
	/// <summary>
	/// Does nothing before a mesh filter exists; otherwise it also moves the object to a random
	/// height of 0 to 0.04 in steps of 0.01.
	/// </summary>
	public void UpdateMesh()
	{
		if (meshFilter == null)
			return;

		meshFilter.mesh.vertices = vertices;
		FixUV();
		
		meshFilter.mesh.uv = uvs;
		
		meshFilter.mesh.RecalculateNormals();
		meshFilter.mesh.RecalculateBounds();
		
		//calculate Y asix
		goMain.transform.position = new Vector3(goMain.transform.position.x, Random.Range(0, 5) * 0.01f, goMain.transform.position.z);
	}

	/// <summary>
	/// Each end is joined only to the straightest neighbour chosen by AddNeighbour, and only if
	/// that neighbour has an object.
	/// </summary>
	public void ConnectNeighbours()
	{		
		Connect(largestP1Neighbour, p1);
		Connect(largestP2Neighbour, p2);
	}
	
	struct CrossVectorPositions
	{
		public Vector3[] left;
		public Vector3[] right;
		
		public CrossVectorPositions(Vector3[] _left,Vector3[] _right)
		{
			left = _left;
			right = _right;
		}
	}
	
	private void Connect(RoadPieceGameObject to, Vector3 hingePoint)
	{
		if (to != null && to.goMain != null)
		{
			CrossVectorPositions crossvectPos = CalcCrossVectorsPositions(to, hingePoint);
			
			// True when both pieces point the same way out of the shared point, which flips the
			// neighbour's local frame relative to this one, so its left and right are swapped.
			bool instantNeigh = (p1 == to.p1 || p2 == to.p2);
			bool processedSelf = hingePoint == p1;
			
			// At p1 the direction into the hinge runs against this piece's local forward axis, so
			// the ray's sides are mirrored against the mesh's left and right.
			if (processedSelf)
			{
				SetVertexPositions(hingePoint, crossvectPos.right, crossvectPos.left);
				
				if (instantNeigh)
					to.SetVertexPositions(hingePoint, crossvectPos.left, crossvectPos.right);
				else
					to.SetVertexPositions(hingePoint, crossvectPos.right, crossvectPos.left);
			}
			else 
			{
				SetVertexPositions(hingePoint, crossvectPos.left, crossvectPos.right);
				
				if (instantNeigh)
					to.SetVertexPositions(hingePoint, crossvectPos.right, crossvectPos.left);
				else
					to.SetVertexPositions(hingePoint, crossvectPos.left, crossvectPos.right);
			}
			
			// Both meshes are refreshed because both have had vertices moved.
			UpdateMesh();
			to.UpdateMesh();
		}
	}

	/// <summary>
	/// Builds the cut line of a mitre joint: a ray through the hinge at right angles to the mean of
	/// the two directions, with one left and one right point for each layer.
	/// </summary>
	private CrossVectorPositions CalcCrossVectorsPositions(RoadPieceGameObject to, Vector3 hingePoint)
	{
		Vector3 neighbourDirVect = to.GetDirectionVecFrom(hingePoint);
		Vector3 currVect 		 = GetDirectionVecTo(hingePoint);

		// The two unit vectors both run forward through the joint, so their sum points along the
		// mean heading; for a straight continuation it is just twice that heading.
		Vector3 vect = currVect.normalized + neighbourDirVect.normalized;
		Ray r = new Ray(hingePoint, Quaternion.Euler(0, 90, 0) * vect);

		Vector3[] left 	= new Vector3[roadLayers.Length];
		Vector3[] right = new Vector3[roadLayers.Length];

		float reqdAngle = Vector3.Angle (currVect, neighbourDirVect)/2;

		for (int i = 0; i < roadLayers.Length; i++)
		{
			// The layer is widened to keep its width across the slanted cut; a 60 degree bend
			// gives 30 degrees, cos about 0.866, so a width of 8 becomes about 9.24.
			float meshWidth = roadLayers[i].meshWidth / Mathf.Cos(reqdAngle * Mathf.Deg2Rad);
			
			left[i]  = r.GetPoint(-meshWidth / 2) + Vector3.up * roadLayers[i].layerHeight;
			right[i] = r.GetPoint(meshWidth / 2) + Vector3.up * roadLayers[i].layerHeight;
		}

		return new CrossVectorPositions(left, right);
	}
	
	/// <summary>
	/// Sets up a pooled object around the cached mesh with the same placement and collider length
	/// as GenerateGameObject.
	/// </summary>
	private void ReassignGameObject(int tilex, int tiley)
	{
		goMain 				= GameServerProxy.getPoolManager().GetGameObject("RoadPiece", Vector3.zero, 0, null, tilex, tiley);
		goMain.GetComponent<BoxCollider>().size = new Vector3(1, 1, length);
		
		goMain.GetComponent<SegmentGameObject>().segment = this;
		
		goMain.GetComponent<MeshFilter>().mesh 	= cachedMesh;
		
		Vector3 pos 		= (p1 + p2) / 2;
		goMain.transform.position = new Vector3(pos.x, Random.Range(0, 5) * 0.01f, pos.z);
		goMain.transform.rotation =  Quaternion.LookRotation(p1DirVector);
		goMain.transform.eulerAngles = new Vector3(0, goMain.transform.eulerAngles.y, 0);
	}

	/// <summary>
	/// Builds a grid of quads for each road layer in one mesh, with layer vertices stacked in
	/// blocks and centred on the origin. The layer-offset steps of 4 and 6 match one quad per
	/// layer, the 1 x 1 case GenerateGameObject asks for.
	/// </summary>
	public GameObject CreatePlane(int widthSegments, int lengthSegments,  
	                                   			float width, float length, float uvYTexScale, 
	                                   			Orientation orientation, RoadLayerDef[] roadLayers, int tilex, int tiley)
	{
		widthSegments = Mathf.Clamp(widthSegments, 1, 254);
		lengthSegments = Mathf.Clamp(lengthSegments, 1, 254);

		cam = Camera.main;

		GameObject go 		= GameServerProxy.getPoolManager().GetGameObject("RoadPiece", Vector3.zero, 0, null, tilex, tiley);
		go.GetComponent<BoxCollider>().size = new Vector3(1, 1, length);
	
		MeshFilter mf 		= (MeshFilter)go.GetComponent("MeshFilter");
		
		Mesh mesh 	  		= new Mesh();
		cachedMesh 			= mesh;
		
		Vector2 offset;
		
		string name;
		
		int numVertsInx = widthSegments + 1;
		int numVertsIny = lengthSegments + 1;
		
		// For 1 x 1 segments and 3 layers: 4 * 3 = 12 vertices and 6 * 3 = 18 triangle indices.
		int numTriangles = widthSegments * lengthSegments * 6 * roadLayers.Length;
		int numVerts = numVertsInx * numVertsIny * roadLayers.Length;
		
		Vector3[] vertices 	= new Vector3[numVerts];
		Vector2[] uvs 				= new Vector2[numVerts];
		
		int[] triangles 			= new int[numTriangles];
		
		for (int currRoadLayer = 0; currRoadLayer < roadLayers.Length; currRoadLayer++)
		{	
			offset = Vector2.zero;
			name = "C";
			
			//z uv texture
			float offsetUV = ((float)1.0F - roadLayers[currRoadLayer].meshWidth / width) / 2;
			
			float sx = 1.0f / widthSegments;
			float sy = 1.0f / lengthSegments * uvYTexScale;
			
			float segWidth = roadLayers[currRoadLayer].meshWidth / widthSegments;
			float segLength = length / lengthSegments;
				
			// Each layer gets its own random lift of 0 to 0.04.
			float yOffset = Random.Range(0, 5) * 0.01f;
			
			int index = currRoadLayer * 4;
			for(float y = 0.0f; y < numVertsIny; y++)
			{
				for(float x = 0.0f; x < numVertsInx; x++)
				{
					if(orientation == Orientation.Horizontal)
					{
						// Loops run x before y, so within a block index 0 is the near-left corner,
						// 1 the near-right, 2 the far-left and 3 the far-right.
						vertices[index] = new Vector3(x * segWidth - roadLayers[currRoadLayer].meshWidth/2 - offset.x, roadLayers[currRoadLayer].layerHeight + yOffset, y * segLength - length/2  - offset.y);
					}
					else
					{
						vertices[index] = new Vector3(x * segWidth - roadLayers[currRoadLayer].meshWidth/2 - offset.x, y * segLength - length/2  - offset.y, roadLayers[currRoadLayer].layerHeight + yOffset);
					}
					
					uvs[index++] = new Vector2(offsetUV + x*sx * (1.0f - offsetUV * 2), y * sy);
				}
			}

			// Each quad is two triangles over its four corners, offset by the layer's vertex
			// block.
			index = currRoadLayer * 6;
			
			for(int y = 0; y < lengthSegments; y++)
			{
				for(int x = 0; x < widthSegments; x++)
				{
					triangles[index]		= (y * numVertsInx) + x + (currRoadLayer * 4);
					triangles[index + 1]	= ((y + 1) * numVertsInx) + x + (currRoadLayer * 4);
					triangles[index + 2]	= (y * numVertsInx) + x + 1 + (currRoadLayer * 4);
					
					triangles[index + 3]	= ((y + 1) * numVertsInx) + x + (currRoadLayer * 4);
					triangles[index + 4]	= ((y + 1) * numVertsInx) + x + 1 + (currRoadLayer * 4);
					triangles[index + 5]	= (y * numVertsInx) + x + 1 + (currRoadLayer * 4);
					
					index += 6;
				}
			}
		}
		
		mesh.vertices 		= vertices;
		mesh.uv 			= uvs;
		mesh.triangles 		= triangles;
		
		mesh.RecalculateNormals();
		
		mf.mesh 			= mesh;
		
		mesh.RecalculateBounds();
		
		return go;
	}
}
