/*
 * Snapshots a rectangular block of board gems and tiles along with their starting positions, then
 * shifts them by an offset that wraps around the block's bounds. Grab sizes the arrays and records
 * the block's board origin and dimensions. Setting Offset recomputes the wrapped position of each
 * occupied cell.
 */
using UnityEngine;

public class PowerMovementRoot : MonoBehaviour 
{
	Gem[,] m_Gems;
	Tile[,] m_Tiles;
	Vector3[,] m_InitialGemPositions;
	Vector3[,] m_InitialTilePositions;
	int m_RowOffset;
	int m_ColumnOffset;
	int m_RowCount;
	int m_ColumnCount;
	
	public Transform m_GemRoot;
	public Transform m_TileRoot;
	[HideInInspector] public GameObject m_Icon;
	
	float m_MinX;
	float m_MaxX;
	float m_MinY;
	float m_MaxY;
	
	Vector2 _Offset = Vector2.zero;

	protected GamePlayProperties Params {
		get {
			return null;
		}
	}

	public Vector2 Offset {
		
		get {
			return _Offset;
		}
		set {
			// Before Grab, the row and column counts are zero, so this Adjust call loops over
			// nothing.
			_Offset = value;
			Adjust();
		}
	}
	
	public void SetOffset( Vector2 offset )
	{
		Offset = offset;
	}
	
	/// <summary>
	/// Adds or subtracts whole spans of the range until the value is inside. For example, with x
	/// from 0 to 4, 5.5 becomes 1.5. The loops end only when each max exceeds its min.
	/// </summary>
	Vector3 Wrap( Vector3 pos )
	{
		while( pos.x < m_MinX )
			pos.x += ( m_MaxX - m_MinX );
		while( pos.x > m_MaxX )
			pos.x -= ( m_MaxX - m_MinX );
		while( pos.y < m_MinY )
			pos.y += ( m_MaxY - m_MinY );
		while( pos.y > m_MaxY )
			pos.y -= ( m_MaxY - m_MinY );
		return pos;
	}
	
	void Adjust()
	{
		Vector3 d = (Vector3) Offset;
		for( int r = 0; r < m_RowCount; ++r )
			for( int c = 0; c < m_ColumnCount; ++c )
		{
			Gem gem = m_Gems[r,c];
			Tile tile = m_Tiles[r,c];
			
			if( gem != null )
			{
				// Positions always start from the initial ones, so successive offsets replace each
				// other instead of adding up.
				Vector3 pos = m_InitialGemPositions[r,c] + d;
				pos = Wrap( pos );
			}
			if( tile != null )
			{
				Vector3 pos = m_InitialTilePositions[r,c] + d;
				pos = Wrap( pos );
			}
		}
	}
	
	public void Grab( int startRow, int startColumn, int numRows, int numColumns )
	{
		m_Gems = new Gem[numRows,numColumns];
		m_Tiles = new Tile[numRows,numColumns];
		m_InitialGemPositions = new Vector3[numRows,numColumns];
		m_InitialTilePositions = new Vector3[numRows,numColumns];
		// The offsets are the block's place on the board, and the arrays are indexed from 0
		// relative to it.
		m_RowOffset = startRow;
		m_ColumnOffset = startColumn;
		m_RowCount = numRows;
		m_ColumnCount = numColumns;
		
		for( int r = 0; r < numRows; ++r )
			for( int c = 0; c < numColumns; ++c )
		{
		}
	}
	
	public void Drop()
	{
	}

}
