/*
 * Lets the player drag a rectangle of m_RowSize by m_ColSize cells over the board and reports the
 * chosen centre cell through m_SelectionMade when the touch ends. A touch is accepted only on a
 * cell inside the current board. Each move shifts the centre by the finger's offset from the first
 * hit, and Adjust then clamps the centre so the rectangle stays on the board and updates the
 * edge-marker objects. Set places the selector from code through the same clamp.
 */
using UnityEngine;

public class BoardSelectorOLD : MonoBehaviour, ITouchable {

	public delegate void SelectionMade(int r, int c);

	private int m_Row;
	private int m_Col;
	public SelectionMade m_SelectionMade;

	private bool m_LeftEdge;
	private bool m_RightEdge;
	private bool m_TopEdge;
	private bool m_BottomEdge;
	private bool m_HideEdges;

	private Vector3 referencePosition;
	private Vector3 boardPosition;
	private float startTime;

	public int m_RowSize = 1;
	public int m_ColSize = 1;

	public GameObject[] m_LeftEdgeHide = new GameObject[0];
	public GameObject[] m_RightEdgeHide = new GameObject[0];
	public GameObject[] m_TopEdgeHide = new GameObject[0];
	public GameObject[] m_BottomEdgeHide = new GameObject[0];

	public UIBoard Board {
		get { return MainGameScreen.Instance.board; }
	}

	private bool RaycastFor(Vector2 pos, out Vector3 worldPos, out int r, out int c) {
		Ray ray = Camera.main.ScreenPointToRay(pos);
		return Board.RaycastForSpace(ray, out worldPos, out r, out c);
	}

	public bool onTouchBegin(Vector2 pos) {
		// Records the first hit point and the centre of the hit cell. Later moves measure from
		// these two points, so the selection keeps its offset from where the finger grabbed it.
		if (RaycastFor(pos, out referencePosition, out m_Row, out m_Col)) {
			if (m_Row < 0 || m_Col < 0) {
				return false;
			}
			if (m_Row >= MainGameScreen.Instance.currentBoard.height || m_Col >= MainGameScreen.Instance.currentBoard.width) {
				return false;
			}
			// Nothing shown here clears this flag. After any accepted touch, Adjust deactivates
			// every edge marker whatever the position.
			m_HideEdges = true;
			boardPosition = Board.GetPositionFor(m_Row, m_Col);
			startTime = Time.unscaledTime;
			return true;
		}
		return false;
	}

	public void onTouchMove(Vector2 pos) {
		Vector3 hitPosition;
		if (Board.Raycast(Camera.main.ScreenPointToRay(pos), out hitPosition)) {
			Vector3 offset = hitPosition - referencePosition;
			// Adds the finger's displacement to the starting cell's centre and converts the result
			// back to a row and column before clamping.
			Board.GetRowCol(boardPosition + offset, out m_Row, out m_Col);
			Adjust();
		}
	}

	public void onTouchEnd() {
		// Sends whatever cell the last move or Set left. m_SelectionMade must be assigned or
		// Invoke throws.
		m_SelectionMade.Invoke(m_Row, m_Col);
	}

	public void Set(int r, int c) {
		m_Row = r;
		m_Col = c;
		Adjust();
	}

	/// <summary>
	/// Clamps the centre cell and flags each side that the rectangle touches. For example, with
	/// m_RowSize 3 on a board of height 8, rows are limited to 1 through 6, and row 1 or row 6
	/// counts as touching an edge. With an even size such as 2, the rectangle covers the centre row
	/// and the row below it.
	/// </summary>
	private void Adjust() {
		if (m_Row - (m_RowSize - 1) / 2 <= 0) {
			m_Row = (m_RowSize - 1) / 2;
			m_TopEdge = true;
		} else {
			m_TopEdge = false;
		}
		if (m_Row + m_RowSize / 2 >= MainGameScreen.Instance.currentBoard.height - 1) {
			m_Row = MainGameScreen.Instance.currentBoard.height - 1 - m_RowSize / 2;
			m_BottomEdge = true;
		} else {
			m_BottomEdge = false;
		}
		if (m_Col - (m_ColSize - 1) / 2 <= 0) {
			m_Col = (m_ColSize - 1) / 2;
			m_LeftEdge = true;
		} else {
			m_LeftEdge = false;
		}
		if (m_Col + m_ColSize / 2 >= MainGameScreen.Instance.currentBoard.width - 1) {
			m_Col = MainGameScreen.Instance.currentBoard.width - 1 - m_ColSize / 2;
			m_RightEdge = true;
		} else {
			m_RightEdge = false;
		}
		// A rectangle as wide or as tall as the board reaches both opposite edges.
		if (m_ColSize >= MainGameScreen.Instance.currentBoard.width) {
			m_LeftEdge = true;
			m_RightEdge = true;
		}
		if (m_RowSize >= MainGameScreen.Instance.currentBoard.height) {
			m_TopEdge = true;
			m_BottomEdge = true;
		}
		// A marker is active only while its side is off the board edge and markers are not hidden.
		foreach (GameObject item in m_LeftEdgeHide) {
			item.SetActive(!m_LeftEdge && !m_HideEdges);
		}
		foreach (GameObject item in m_RightEdgeHide) {
			item.SetActive(!m_RightEdge && !m_HideEdges);
		}
		foreach (GameObject item in m_TopEdgeHide) {
			item.SetActive(!m_TopEdge && !m_HideEdges);
		}
		foreach (GameObject item in m_BottomEdgeHide) {
			item.SetActive(!m_BottomEdge && !m_HideEdges);
		}
	}
}
