using System;
using UnityEngine;
using System.Collections.Generic;

// Each Location Instance has List of nodes, List of Paths / Roads, texture for map Background, scroll Object.
public class MapLocation : MonoBehaviour
{
	public string locationName;
	/// <summary>
	/// The order of mapNodes sets the order in which the road passes through the nodes.
	/// </summary>
	public MapNode[] mapNodes;
	public Texture2D mapTexture;
	public GameObject scrollObject;

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
