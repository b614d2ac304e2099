using UnityEngine;
using System;
using System.Collections.Generic;

// I should have the level string & number reference inside here.
// Think about that.
[ExecuteInEditMode]
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
// Final Mesh has UVs, Semi-working normals
// Mesh for spans that change every map load
[System.Serializable]
public class MapRoad : MonoBehaviour
{
	//First Map Node, etc, 57,
	//set to 160
	//maxSegmentLength on each road child object
	//quick tests, 24-32 good match.
	//Go in between and static some. We don't want too many vertices, due to overdraw
	//Quality Settings for mobile, docs

	public MapLocation mapLocation;                     //we need the actual map location because we need a reference to the node positions
	private List<GameObject> controlPoints;              //numerical indices will die.

	// mesh properties
	public float maxSegmentLength = 20.0f;
	public float brushThickness = 20.0f;
	public float brushUVRatio = 1.0f;
	public float brushMiterLimit = 0.5f;
	
	// Mesh is waiting until frame update
	public bool recreateMesh = false;
	
	
	// y-offset for mesh
	[SerializeField]
	private float  _roadLength = 1.0f;
	/// <summary>
	/// Set during mesh building to the U value at the last emitted point, which is the road length
	/// in UV units.
	/// </summary>
	public float roadLength
	{
		get { return _roadLength; }
		private set { _roadLength = value; }
	}
	
	// CurveControlPoint classes are 24 bytes,
	// 48 bytes required minimum for 2 points;
	// 96-bytes for 4 control points
	// Empty lists were chewing up 20k
	
	
	//Nodes Created on runtime on run leveldata. map road struct.
	//Nodes being arranged straight forward.
	
	//List for our lock points and their percentage markers.
	//Harvest { 0, 0}, { 400, 0.65f }, [ 2475, 1.34f]
	[SerializeField]
	public List<float> controlPointU;
	
	// Cached for mesh output
	// INITIAL_VERTICES_CAPACITY:
	// Need to dig into graph and file size to know how much vertices we want to have in a single mesh.
	protected int INITIAL_VERTICES_CAPACITY = 4096;		// vertices 4096 ~= 100k, uvs 4096 ~= 32k, indices 12288 ~= 96k
	protected List<Vector3> verts;
	protected List<Vector2> uvs;
	protected List<int> indices;
	
	
	void Awake()
	{
		verts = new List<Vector3>(INITIAL_VERTICES_CAPACITY);
		uvs = new List<Vector2>(INITIAL_VERTICES_CAPACITY);
		indices = new List<int>(INITIAL_VERTICES_CAPACITY * 3);
	}
	

	void Start () {

	}
	
	protected virtual void OnDestroy()
	{
		// NULL the List to avoid holding on to 50k of data
		verts = null;
		uvs = null;
		indices = null;
	}
	
	public void Update() {
		
		// Trigger at beginning of frame after edit
		if (recreateMesh)
		{
			recreateMesh = false;
			RecreateRoadMesh();
		}
	}

	//Next Step, we need to acquire the control points and send to creatmeshfromCurve

	//We need a position.
	//Just do a for loop going through every single child object.
	void collectControlPoints()
	{
		// I'm just going to add every control point to our list
		controlPoints = new List<GameObject>(mapLocation.mapNodes.Length);

		foreach (var node in mapLocation.mapNodes)
		{
			controlPoints.Add(node.gameObject);
		}
	}

	public void RecreateRoadMesh()
	{
		HermiteCurve hermiteCurve = new HermiteCurve();
		collectControlPoints();
		if (controlPoints.Count > 0) {
			for (int i = 0; i < controlPoints.Count; ++i) {
				// Positions are taken relative to this road's origin and flattened onto the XZ
				// plane, with world Z stored as curve Y.
				Vector3 pos = controlPoints [i].transform.TransformPoint(Vector3.zero);
				pos -= transform.TransformPoint(Vector3.zero);
				hermiteCurve.AddPoint (new CurveControlPoint (new Vector2(pos.x, pos.z), 0.0f));
			}
			// With no nodes nothing is rebuilt and the previous mesh and U values stay in place.
			CreateMeshFromCurve (hermiteCurve);
		}
	}

	public void setRoadVisibleLength(float length)
	{
		//this must be updated on construction and on resolution change
		//see Generate Spans in the MapScene class
		GetComponent<Renderer>().material.SetFloat("_RoadLength", length);
 
	}

	public void setRoadUnlockedLength(float length)
	{
		//this must be updated on construction and on resolution change
		//see Generate Road in the MapScene class
		GetComponent<Renderer>().material.SetFloat("_UnlockedLength", length);
	}
	
	private void GenerateTestMesh()
	{
		HermiteCurve hermiteCurve = new HermiteCurve();
		hermiteCurve.AddPoint( new CurveControlPoint( new Vector2(0.10f,0.1f), 0.0f ) );
		hermiteCurve.AddPoint( new CurveControlPoint( new Vector2(0.10f,0.3f), 0.0f ) );
		hermiteCurve.AddPoint( new CurveControlPoint( new Vector2(0.11f,0.1f), 0.0f ) );
		hermiteCurve.AddPoint( new CurveControlPoint( new Vector2(0.12f,0.3f), 0.0f ) );
		
		CreateMeshFromCurve( hermiteCurve );
	}
	
	private void CreateMeshFromCurve(HermiteCurve hermiteCurve )
	{
		// Get MeshFilter. If not present, you're in trouble.
		MeshFilter unityMesh = GetComponent<MeshFilter>();
		if (unityMesh == null)
		{
			Debug.LogError( "MeshFilter not found!" );
			return;
		}
		
		// Subdivide the curve into segments no longer than maxSegmentLength.
		List<CurveControlPoint> subdividedList = HermiteCurve.subdivide(hermiteCurve.ControlPoints, maxSegmentLength);
		int count = subdividedList.Count;
		if (count == 0)
		{
			Debug.LogError("No points generated!");
			return;
		}
		
		// These are the indexes of the first and last points the mesh is built from.
		int firstPointIndex = 0;
		int lastPointIndex = count - 1;
		
		// The mesh will be split into sections to follow the curve.
		// These are coordinates into the meshes, not world coordinates.
		float left = 0.0f;
		float top = 0.0f;
		float bottom = 1.0f;
		
		// Starting u value of the mesh.
		float startU = left;
		// U advances by one for every brushThickness * brushUVRatio units of distance, e.g.
		// thickness 20 and ratio 1 give U 2.5 after 50 units.
		float brushRatio = 1.0f / (brushThickness * brushUVRatio);
		
		// The following will be split into sections depending on the number of control points.
		verts.Clear();
		uvs.Clear();
		
		float u = startU;
		
		// One entry is added per key point in order, so controlPointU[i] is the U value of map
		// node i.
		controlPointU.Clear();
		
		int lastIndex = -1;
		int index = 0;
		int nextIndex = 1;			//we start at index 1 due to our initial loop
		int endIndex = lastPointIndex + 1;
		
		
		//We are starting at First and Last point Index, spit out before lastpointIndex reached. At End Index, one past last point
		while( nextIndex <= endIndex )
		{
			//END CONDITION. We don't get to Last Vertice. If last index is equal to subdivideList.count, and IndexLast is set < 0, break;
			if (nextIndex == count && lastIndex < 0)
				break;
			
			//////////////////////// Mesh Analysis ////////////////////////
			
			Vector2 thisPoint = subdividedList[index].Position;
			// Past the last point, the next point is reflected from the previous one to extend the
			// final direction.
			Vector2 nextPoint = nextIndex < count ? subdividedList[nextIndex].Position : thisPoint * 2 - subdividedList[lastIndex].Position;

			float epsilon = 0.0001f;
			// A zero-length segment has no direction to normalize, so points closer than epsilon
			// are skipped.
			if (Vector2.Distance(thisPoint, nextPoint) <= epsilon)
			{
				// Skip Coincident points.
				// This breaks Vector Calculation because it equals 0.
				++nextIndex;
				continue;
			}
			
			Vector2 lastPoint = lastIndex >= 0 ? subdividedList[lastIndex].Position : thisPoint * 2.0f - subdividedList[nextIndex].Position;
			
			lastIndex = index;
			index = nextIndex;
			++nextIndex;
			
			if( index < firstPointIndex )
				continue;

			//////////////////////// UV Analysis ////////////////////////
			u = subdividedList[lastIndex].distance * brushRatio;

			//adding UV values to the controlpointU list
			if( subdividedList[lastIndex].keyPoint ) {
				controlPointU.Add(u);
			}
				
			
			_roadLength = u;
			

			Vector2 segmentLastVec = (thisPoint - lastPoint).normalized;
			Vector2 segmentNextVec = (nextPoint - thisPoint).normalized;
			Vector2 miter, miterLeft, miterRight;
			miterLeft.x = -segmentLastVec.y;
			miterLeft.y = segmentLastVec.x;
			miterRight.x = -segmentNextVec.y;
			miterRight.y = segmentNextVec.x;
			miter = (miterLeft + miterRight).normalized;
			
			
			// The miter is lengthened as the corner sharpens, keeping the road width even; at 90
			// degrees the offset becomes thickness times about 1.41.
			float length = brushThickness / Vector2.Dot(miter, miterRight);
			
			// Near a U-turn the miter length would grow without bound, so an extra pair of
			// vertices squares off the joint instead.
			if (Vector2.Dot(segmentLastVec, segmentNextVec) < -brushMiterLimit) {
				miter = miterRight;
				length = brushThickness;
				
				Vector2 miterThick = thisPoint + miterLeft * brushThickness;
				verts.Add(new Vector3(miterThick.x, 0, miterThick.y ) );
				uvs.Add(new Vector2(u, top));
				
				miterThick = thisPoint - miterLeft * brushThickness;
				verts.Add(new Vector3(miterThick.x, 0, miterThick.y ) );
				uvs.Add(new Vector2(u, bottom));
			}
			
			Vector2 thick = thisPoint + miter * length;
			verts.Add(new Vector3(thick.x, 0, thick.y ) );
			uvs.Add(new Vector2(u, top));
			
			thick = thisPoint - miter * length;
			verts.Add(new Vector3(thick.x, 0, thick.y) );
			uvs.Add(new Vector2(u, bottom));
		}
		
		
		//////////////////////// Indices ////////////////////////
		indices.Clear();
		if (verts.Count >= 4 )
		{
			// Vertices come in top and bottom pairs along the road, and each pair joins the next
			// with two triangles.
			for (int i = 0; i < verts.Count - 3; i += 2)
			{
				indices.Add(i); 
				indices.Add(i+2);
				indices.Add(i+1);
				indices.Add(i+1);
				indices.Add(i+2);
				indices.Add(i+3);
			}
		}
		
		//////////////////////// Commit to MeshFilter ////////////////////////
		Mesh mesh = unityMesh.sharedMesh; // to avoid float pipeline duplicate mesh
		if (mesh == null)
		{
			unityMesh.mesh = new Mesh();
			mesh = unityMesh.sharedMesh;
		}
		
		mesh.Clear();
		
		mesh.vertices = verts.ToArray();
		mesh.uv = uvs.ToArray();
		mesh.triangles = indices.ToArray();
		mesh.RecalculateNormals();
		mesh.MarkDynamic();
		mesh.Optimize();
	}

	// accessor
	public float getControlPointU(int index)
	{
		if (index >=0 && index < controlPointU.Count)
		{
			return controlPointU[index];
		}
		// -1 marks an index with no recorded node, because valid U values are never negative.
		return -1.0f;
	}
}
