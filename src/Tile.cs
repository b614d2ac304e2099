/*
 * A board tile whose state decides what it allows; its boolean properties forward to the TileState
 * extension methods.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Tile : BoardSpacePiece
{
	private static Dictionary<String, int> tv;
	
	public TileState state { get; set; }

	public static int keyedLockRow = -1;
	
	public static int keyedLockCol = -1;
	
	public Tile( BoardSpace assignedBoardSpace )
	{
		// A new tile starts Normal until setState changes it.
		state = TileState.Normal;
		this.assignedBoardSpace = assignedBoardSpace;
	}
	
	public bool canHoldGem
	{
		get
		{
			return state.canHoldGem();
		}
	}
	/// <summary>
	/// Returns the same result as canHoldGem.
	/// </summary>
	public bool canHoldGemIgnoreTimeout
	{
		get
		{
			return state.canHoldGem();
		}
	}
	
	public bool gemCanPassThrough
	{
		get
		{
			return state.gemCanPassThrough();
		}
	}
	
	public bool allowsSwap
	{
		get
		{
			return state.allowsSwap();
		}
	}
	
	
	public bool canGemFall
	{
		get
		{
			return state.canGemFall();
		}
	}

	public bool CannotMatch
	{
		get
		{
			// Returns false for every state.
			return false;
		}
	}

	/// <summary>
	/// Maps a tile name string to a state; any unrecognised string, null included, becomes Normal.
	/// </summary>
	public void setState( string stateString )
	{
		switch( stateString )
		{
		case "tileDim": state = TileState.Damaged;
			break;
		case "tileEmpty": state = TileState.Empty;
			break;
		case "tileLock1": state = TileState.Caged;
			break;
		case "tileLock2": state = TileState.Caged2;
			break;
		case "tileLock3": state = TileState.Caged3;
			break;
		case "tileKeyedLock": state = TileState.KeyedLock;
			break;
		default: state = TileState.Normal;
			break;
		}
	}
	
}
