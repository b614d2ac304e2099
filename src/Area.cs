/*
 * Describes an inclusive rectangle of board cells by its start and end column and row. It also
 * builds board-clamped squares and the whole-board area from the static board size.
 */
using System;
using UnityEngine;

public class Area {

	/// <summary>
	/// Both stay -1 until they are set. quadraticByPosition and wholeArea read them, so they need
	/// the real board size before either is called.
	/// </summary>
	public static int boardWidth = -1;
	public static int boardHeight = -1;

	public int startX, startY;
	public int endX, endY;

	public Area(int startX, int startY, int endX, int endY) {
		this.startX = startX;
		this.startY = startY;
		this.endX = endX;
		this.endY = endY;
	}

	/// <summary>
	/// Unlike width, this leaves out the +1, so a one-column area has size 0.
	/// </summary>
	public int size {
		get {
			return endX - startX;
		}
	}

	public int width {
		get {
			return endX - startX + 1;
		}
	}

	public int height {
		get {
			return endY - startY + 1;
		}
	}

	

	/// <summary>
	/// Centers a size-wide square on the position, then slides it back inside the board. For
	/// example, size 3 at column 7 on an 8-wide board gives start 6, then end min(8, 7) = 7, then
	/// start 7 - 3 + 1 = 5.
	/// </summary>
	public static Area quadraticByPosition (int posX, int posY, int size) 
	{
		
		int startx = Mathf.Max(posX - size/2, 0);
		int starty = Mathf.Max(posY - size/2, 0);
		
		int endx = Mathf.Min(startx + size - 1, Area.boardWidth - 1);
		int endy = Mathf.Min(starty + size - 1, Area.boardHeight - 1);
		
		startx = Mathf.Max(endx - size + 1, 0);
		starty = Mathf.Max(endy - size + 1, 0);
		
		return new global::Area(startx, starty, endx, endy);
	}

	public static Area wholeArea() {
		return new Area(0, 0, Area.boardWidth, Area.boardHeight);
	}

	public override bool Equals(object obj) {
		if (obj == null || GetType() != obj.GetType()) {
			return false;
		}

		Area other = (Area) obj;

		return (other.startX == startX) && (other.startY == startY) && (other.endX == endX) && (other.endY == endY);
	}

	public bool isContained(BoardPosition position) {
		return isContained(position.column, position.row);
	}

	/// <summary>
	/// Both ends are inclusive, so a position on endX or endY counts as inside.
	/// </summary>
	public bool isContained(int posX, int posY) {
		return (posX >= startX) 
			&& (posY >= startY) 
				&& (posX <= endX) 
					&& (posY <= endY);
	}

	public Vector2 center() {
		return new Vector2((startX + endX)/2f, (startY + endY)/2f);
	}

	public override String ToString() {
		return "[Area]\n" + startX + "," + startY + "\n" + endX + "," + endY;
	}
}
