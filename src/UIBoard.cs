using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The view of the game board: one UITile and one UIGem per board space, laid out in the x/y plane
/// of this object with row 0 at the top and column 0 at the left. It is built from the model board
/// when a game is prepared or started and then follows the model's board events: gems swapped,
/// fallen or created, areas rotated or slid, spaces swapped. It routes board touches to the gem or
/// tile under the finger, answers the raycasts of the power buttons, lifts, slides and turns tiles
/// for the powers and plays the effects of the special gem actions. Breaking gems is left to the
/// gems themselves, which react to the match and break events.
/// Both arrays are indexed column + row * width, like the model board.
/// </summary>
public class UIBoard : MonoBehaviour, ITouchable, Listener, AreaRotatedEventListener, AreaSlidedEventListener, BoardSpaceSwappedEventListener, GameStartedEventListener, GemFallenOrCreatedEventListener, GemSwappedEventListener, PreGameStartFinishedEventListener
{
	/// <summary>
	/// Pulls effects this far toward the camera, so they show in front of tiles and gems.
	/// </summary>
	private const float EFFECT_DEPTH = 50f;
	
	/// <summary>
	/// Seconds between two cells of a travelling effect (line blasts and snakes).
	/// </summary>
	private const float EFFECT_STEP_TIME = 0.04f;
	
	public static UIBoard instance;
	
	/// <summary>
	/// The tile prefab; it needs a UITile. One is created per board space.
	/// </summary>
	public GameObject tilePrefab;
	
	/// <summary>
	/// Gem prefabs by name, with the names the store demo board uses: asString() of the plain kinds
	/// ("gem1" to "gem7", "key", "stopwatch"), "gemMatch4" holding one prefab per colour in colour
	/// order, and "gemMatch5", "gemMatchL", "gemMatchT" and "gemMatchX". Each prefab needs a UIGem;
	/// when a name holds several prefabs of a plain kind, one is picked at random.
	/// </summary>
	public PrefabMapping gemMappings;
	
	/// <summary>
	/// Distance between neighbouring cell centres, in units of this object: x between columns, y
	/// between rows. 8 columns of 175 and 8 rows of 178.75 give the 1400 by 1430 board that
	/// UITile.move wraps sliding tiles around.
	/// </summary>
	public Vector2 cellSize = new Vector2(175f, 178.75f);
	
	/// <summary>
	/// Centre of the board in this object's space. With this object at the world origin, the
	/// default puts the board edges at x -1055 and 345 and y -650 and 780, the window UITile.move
	/// wraps sliding tiles into.
	/// </summary>
	public Vector3 boardCenter = new Vector3(-355f, 65f, 0f);
	
	[HideInInspector] public UIGem[] gems;
	[HideInInspector] public UITile[] tiles;
	
	private int boardWidth = 8;
	private int boardHeight = 8;
	
	private Transform tileRoot;
	private Transform gemRoot;
	
	#region Touch state
	private UIGem touchedGem;
	private UITile touchedTile;
	#endregion
	
	#region Rotation state
	/// <summary>
	/// Tiles and gems that rotateTiles moved under a rotation root, with the parent to return to.
	/// </summary>
	private List<Transform> rotatedObjects = new List<Transform>();
	private List<Transform> rotatedObjectParents = new List<Transform>();
	#endregion
	
	#region Initialization
	
	private void Awake ()
	{
		instance = this;
		
		tileRoot = createContainer("Tiles");
		gemRoot = createContainer("Gems");
	}
	
	private void Start ()
	{
		EventController.register<PreGameStartFinishedEvent>(this);
		EventController.register<GameStartedEvent>(this);
		EventController.register<GemFallenOrCreatedEvent>(this);
		EventController.register<GemSwappedEvent>(this);
		EventController.register<AreaRotatedEvent>(this);
		EventController.register<AreaSlidedEvent>(this);
		EventController.register<BoardSpaceSwappedEvent>(this);
	}
	
	private void OnDestroy ()
	{
		EventController.unregisterAll(this);
		if (instance == this)
		{
			instance = null;
		}
	}
	
	/// <summary>
	/// Tiles and gems are kept in two children at this object's origin, so a gem's local position
	/// is in the board's own units, as the gem drag expects.
	/// </summary>
	private Transform createContainer (string containerName)
	{
		GameObject container = new GameObject(containerName);
		container.transform.SetParent(transform, false);
		container.transform.localPosition = Vector3.zero;
		container.transform.localRotation = Quaternion.identity;
		container.transform.localScale = Vector3.one;
		return container.transform;
	}
	
	#endregion
	
	#region Geometry
	
	/// <summary>
	/// World position of a cell's centre. Rows and columns outside the board continue the grid, so
	/// row -1 is the cell just above the top row.
	/// </summary>
	public Vector3 GetPositionFor (int row, int col)
	{
		return transform.TransformPoint(localPositionFor(row, col));
	}
	
	private Vector3 localPositionFor (float row, float col)
	{
		return boardCenter + new Vector3((col - (boardWidth - 1) * 0.5f) * cellSize.x, ((boardHeight - 1) * 0.5f - row) * cellSize.y, 0f);
	}
	
	/// <summary>
	/// The cell a world point lies over. Points beside the board give rows or columns outside it.
	/// </summary>
	public void GetRowCol (Vector3 position, out int row, out int col)
	{
		Vector3 local = transform.InverseTransformPoint(position) - boardCenter;
		col = Mathf.FloorToInt(local.x / cellSize.x + boardWidth * 0.5f);
		row = Mathf.FloorToInt(boardHeight * 0.5f - local.y / cellSize.y);
	}
	
	/// <summary>
	/// Where the ray meets the board's plane, on or beside the board. False when the ray runs
	/// parallel to the board or away from it.
	/// </summary>
	public bool Raycast (Ray ray, out Vector3 point)
	{
		Plane plane = new Plane(transform.forward, transform.TransformPoint(boardCenter));
		float enter;
		if (!plane.Raycast(ray, out enter))
		{
			point = Vector3.zero;
			return false;
		}
		point = ray.GetPoint(enter);
		return true;
	}
	
	/// <summary>
	/// True only when the ray hits a board cell; point is where it hits the board.
	/// </summary>
	public bool RaycastForSpace (Ray ray, out Vector3 point, out int row, out int col)
	{
		row = -1;
		col = -1;
		if (!Raycast(ray, out point))
		{
			return false;
		}
		GetRowCol(point, out row, out col);
		return isOnBoard(row, col);
	}
	
	/// <summary>
	/// For a ray that hits the board, the grid intersection nearest to the hit among those where
	/// four cells meet. It is given as the cell whose top-left corner it is, so it lies between rows
	/// row - 1 and row and columns col - 1 and col. point is where the ray hits the board, as with
	/// RaycastForSpace, so a rotation drag starting there turns from the finger's own position.
	/// </summary>
	public bool RaycastForIntersection (Ray ray, out Vector3 point, out int row, out int col)
	{
		row = -1;
		col = -1;
		if (!Raycast(ray, out point))
		{
			return false;
		}
		
		// Measured in cells from the board's left and top edges.
		Vector3 local = transform.InverseTransformPoint(point) - boardCenter;
		float x = local.x / cellSize.x + boardWidth * 0.5f;
		float y = boardHeight * 0.5f - local.y / cellSize.y;
		if (x < 0f || y < 0f || x >= boardWidth || y >= boardHeight)
		{
			return false;
		}
		
		col = Mathf.Clamp(Mathf.RoundToInt(x), 1, boardWidth - 1);
		row = Mathf.Clamp(Mathf.RoundToInt(y), 1, boardHeight - 1);
		return true;
	}
	
	/// <summary>
	/// The neighbouring cell in a direction, with the model's convention: Up is the row above
	/// (row - 1). The result may lie off the board.
	/// </summary>
	public void MoveByOne (int row, int col, Direction dir, out int row2, out int col2)
	{
		row2 = row;
		col2 = col;
		switch (dir)
		{
			case Direction.Up:
				row2--;
				break;
			case Direction.Down:
				row2++;
				break;
			case Direction.Left:
				col2--;
				break;
			case Direction.Right:
				col2++;
				break;
		}
	}
	
	/// <summary>
	/// The direction of a step by dRow rows and dCol columns; rows grow downward. The larger part
	/// wins and a tie counts as vertical, so (0, 0) gives Up.
	/// </summary>
	public Direction DirectionFor (int dRow, int dCol)
	{
		if (Mathf.Abs(dCol) > Mathf.Abs(dRow))
		{
			return dCol < 0 ? Direction.Left : Direction.Right;
		}
		return dRow > 0 ? Direction.Down : Direction.Up;
	}
	
	private bool isOnBoard (int row, int col)
	{
		return row >= 0 && row < boardHeight && col >= 0 && col < boardWidth;
	}
	
	/// <summary>
	/// Whether the view has been built for the current board size.
	/// </summary>
	private bool isBuilt
	{
		get
		{
			return tiles != null && gems != null && tiles.Length == boardWidth * boardHeight && gems.Length == tiles.Length;
		}
	}
	
	/// <summary>
	/// The board-space indices of an area's cells that lie on the board, row by row.
	/// </summary>
	private List<int> indicesOf (Area area)
	{
		List<int> indices = new List<int>();
		if (area == null || !isBuilt)
		{
			return indices;
		}
		for (int row = area.startY; row <= area.endY; row++)
		{
			for (int col = area.startX; col <= area.endX; col++)
			{
				if (isOnBoard(row, col))
				{
					indices.Add(col + row * boardWidth);
				}
			}
		}
		return indices;
	}
	
	#endregion
	
	#region Building the view
	
	public void onPreGameStartFinished (PreGameStartFinishedEvent e)
	{
		syncWithModel(modelBoard(e.currentBoard));
	}
	
	/// <summary>
	/// Starting a game builds a new model board, so the view is bound to it again. Gems whose kind
	/// did not change stay where they are; the others are replaced.
	/// </summary>
	public void onGameStarted (GameStartedEvent e)
	{
		syncWithModel(modelBoard(e.currentBoard));
	}
	
	/// <summary>
	/// The board events carry copies of the board. Tiles have to be bound to the controller's own
	/// spaces, because UITile reads and writes its state through them and the powers move them.
	/// </summary>
	private Board modelBoard (Board fallback)
	{
		if (GameController.instance != null && GameController.instance.currentBoard != null)
		{
			return GameController.instance.currentBoard;
		}
		return fallback;
	}
	
	/// <summary>
	/// Makes the view show the model board: one tile per space in the space's state and one gem of
	/// the space's kind where the space holds a gem, each at its cell.
	/// </summary>
	private void syncWithModel (Board model)
	{
		if (model == null)
		{
			return;
		}
		
		if (tiles == null || gems == null || tiles.Length != model.width * model.height || gems.Length != tiles.Length)
		{
			clear();
			tiles = new UITile[model.width * model.height];
			gems = new UIGem[model.width * model.height];
		}
		
		boardWidth = model.width;
		boardHeight = model.height;
		// The rotate power sizes its areas with these.
		Area.boardWidth = boardWidth;
		Area.boardHeight = boardHeight;
		
		rotatedObjects.Clear();
		rotatedObjectParents.Clear();
		touchedGem = null;
		touchedTile = null;
		
		for (int row = 0; row < boardHeight; row++)
		{
			for (int col = 0; col < boardWidth; col++)
			{
				int index = col + row * boardWidth;
				BoardSpace space = model.getBoardSpace(row, col);
				Vector3 home = GetPositionFor(row, col);
				
				UITile tile = tiles[index];
				if (tile == null)
				{
					tile = tiles[index] = createTile(home);
				}
				
				Gem gem = space.gem;
				UIGem view = gems[index];
				if (view != null && (gem == null || view.isMatching || view.type != gem.type))
				{
					Destroy(view.gameObject);
					view = null;
				}
				if (gem != null && view == null)
				{
					view = createGem(gem.type, home);
				}
				
				gems[index] = view;
				if (view != null)
				{
					LeanTween.cancel(view.gameObject);
					view.transform.SetParent(gemRoot, true);
					view.transform.position = home;
					view.transform.localRotation = Quaternion.identity;
					view.inTransition = false;
					view.assignedTile = tile;
					view.setNewHome(row, col, home);
				}
				
				if (tile != null)
				{
					LeanTween.cancel(tile.gameObject);
					tile.transform.SetParent(tileRoot, true);
					tile.transform.position = home;
					tile.transform.localRotation = Quaternion.identity;
					tile.name = tileName(row, col);
					tile.assignedBoardSpace = space;
					tile.assignedGem = view;
					tile.setNewHome(row, col, home);
					// Shows the level's blockers and locks; a tile already in that state is left
					// alone.
					if (space.tile != null)
					{
						tile.state = space.tile.state;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Destroys every tile and gem of the view.
	/// </summary>
	private void clear ()
	{
		if (tiles != null)
		{
			foreach (UITile tile in tiles)
			{
				if (tile != null)
				{
					Destroy(tile.gameObject);
				}
			}
		}
		if (gems != null)
		{
			foreach (UIGem gem in gems)
			{
				if (gem != null)
				{
					Destroy(gem.gameObject);
				}
			}
		}
		tiles = null;
		gems = null;
	}
	
	/// <summary>
	/// Tiles carry the names other parts look them up by: "Tile (column, row)", counted from 1.
	/// </summary>
	private static string tileName (int row, int col)
	{
		return "Tile (" + (col + 1) + ", " + (row + 1) + ")";
	}
	
	private UITile createTile (Vector3 position)
	{
		if (tilePrefab == null)
		{
			Debug.LogError("UIBoard: no tile prefab is set");
			return null;
		}
		
		GameObject go = GameObjectExtensions.Instantiate(tilePrefab, position, tileRoot);
		go.SetActive(true);
		UITile tile = go.GetComponent<UITile>();
		if (tile == null)
		{
			Debug.LogError("UIBoard: the tile prefab " + tilePrefab.name + " has no UITile");
			Destroy(go);
		}
		return tile;
	}
	
	/// <summary>
	/// A new gem of the given kind at a world position, or null when no prefab is mapped for it.
	/// Its action follows the kind, as on the model gem.
	/// </summary>
	private UIGem createGem (GemType type, Vector3 position)
	{
		GameObject prefab = gemPrefabFor(type);
		if (prefab == null)
		{
			Debug.LogError("UIBoard: no gem prefab is mapped for " + type);
			return null;
		}
		
		GameObject go = GameObjectExtensions.Instantiate(prefab, position, gemRoot);
		go.SetActive(true);
		UIGem gem = go.GetComponent<UIGem>();
		if (gem == null)
		{
			Debug.LogError("UIBoard: the gem prefab " + prefab.name + " has no UIGem");
			Destroy(go);
			return null;
		}
		
		gem.type = type;
		Gem model = new Gem(0, 0);
		model.type = type;
		gem.action = model.actionByGemType();
		return gem;
	}
	
	/// <summary>
	/// Match-4 gems take the "gemMatch4" prefab of their colour; a shorter list reuses its last
	/// entry for the remaining colours.
	/// </summary>
	private GameObject gemPrefabFor (GemType type)
	{
		if (gemMappings == null)
		{
			return null;
		}
		
		string key;
		int variant = -1;
		if (type.isMatch4Gem())
		{
			key = "gemMatch4";
			variant = type.asInt();
		}
		else
		{
			switch (type)
			{
				case GemType.PowerGemMatch5:
					key = "gemMatch5";
					break;
				case GemType.PowerGemMatchL:
					key = "gemMatchL";
					break;
				case GemType.PowerGemMatchT:
					key = "gemMatchT";
					break;
				case GemType.PowerGemMatchX:
					key = "gemMatchX";
					break;
				default:
					key = type.asString();
					break;
			}
		}
		
		GameObject[] prefabs;
		if (key == null || !gemMappings.Dictionary.TryGetValue(key, out prefabs) || prefabs == null || prefabs.Length == 0)
		{
			return null;
		}
		if (variant >= 0)
		{
			return prefabs[Mathf.Min(variant, prefabs.Length - 1)];
		}
		return prefabs.anyElement();
	}
	
	#endregion
	
	#region Keeping gems and tiles in step with the model
	
	/// <summary>
	/// A gem that is still on the board, not one playing its break animation.
	/// </summary>
	private UIGem liveGemAt (int index)
	{
		UIGem gem = gems[index];
		return gem != null && !gem.isMatching ? gem : null;
	}
	
	/// <summary>
	/// Puts a gem into a cell: into the array, onto the cell's tile, and with the cell as its new
	/// home. A gem still on the board that the cell held is one the model no longer has there, so
	/// it is removed; a breaking one finishes on its own.
	/// </summary>
	private void placeGem (UIGem gem, int row, int col)
	{
		int index = col + row * boardWidth;
		UIGem previous = gems[index];
		if (previous != null && previous != gem && !previous.isMatching)
		{
			Destroy(previous.gameObject);
		}
		
		gems[index] = gem;
		UITile tile = tiles[index];
		if (tile != null)
		{
			tile.assignedGem = gem;
		}
		if (gem != null)
		{
			gem.assignedTile = tile;
			gem.setNewHome(row, col, GetPositionFor(row, col));
		}
	}
	
	/// <summary>
	/// Takes a gem out of its cell, if the cell still holds it.
	/// </summary>
	private void takeGem (UIGem gem, int index)
	{
		if (gems[index] != gem)
		{
			return;
		}
		gems[index] = null;
		if (tiles[index] != null && tiles[index].assignedGem == gem)
		{
			tiles[index].assignedGem = null;
		}
	}
	
	/// <summary>
	/// Moves a gem to its cell; the gem reports the end of the move for that cell. With awaitMove
	/// the model is first told to wait for it (for falls and new gems the model already waits).
	/// Should the gem already be there, the wait is ended at once, so the model is never left
	/// waiting.
	/// </summary>
	private void moveGemHome (UIGem gem, int row, int col, bool awaitMove, bool wasTappedSwap = false)
	{
		BoardPosition position = new BoardPosition(row, col);
		if (awaitMove)
		{
			EventController.submitEvent(new AwaitingAnimationCompletedEvent(position));
		}
		
		gem.transitionTo(GetPositionFor(row, col), wasTappedSwap);
		
		// transitionTo does nothing for a gem that is idle at its target, and then reports nothing.
		if (!gem.inTransition)
		{
			EventController.submitEvent(new AnimationCompletedEvent(position));
		}
	}
	
	/// <summary>
	/// A swap the model accepted: both gems move to each other's cell. The model waits for both
	/// moves, so the swapped gems are matched where they land, not halfway. A gem the swap removed
	/// (a key that opened a lock) breaks where it is and does not move.
	/// </summary>
	public void onGemSwapped (GemSwappedEvent e)
	{
		if (!isBuilt || !isOnBoard(e.sourceRow, e.sourceColumn) || !isOnBoard(e.targetRow, e.targetColumn))
		{
			return;
		}
		
		int sourceIndex = e.sourceColumn + e.sourceRow * boardWidth;
		int targetIndex = e.targetColumn + e.targetRow * boardWidth;
		UIGem sourceGem = liveGemAt(sourceIndex);
		UIGem targetGem = liveGemAt(targetIndex);
		
		takeGem(sourceGem, sourceIndex);
		takeGem(targetGem, targetIndex);
		
		if (sourceGem != null)
		{
			placeGem(sourceGem, e.targetRow, e.targetColumn);
		}
		if (targetGem != null)
		{
			placeGem(targetGem, e.sourceRow, e.sourceColumn);
		}
		
		if (sourceGem != null)
		{
			moveGemHome(sourceGem, e.targetRow, e.targetColumn, true, e.wasTappedSwap);
		}
		if (targetGem != null)
		{
			moveGemHome(targetGem, e.sourceRow, e.sourceColumn, true, e.wasTappedSwap);
		}
	}
	
	/// <summary>
	/// Gems that fell move down to their new cells; new gems appear above the board, stacked in the
	/// order they fill their column, and fall in. An in-place special gem appears in its cell. The
	/// model waits on every target cell, and each gem's move ends that wait when it lands.
	/// </summary>
	public void onGemFallenOrCreated (GemFallenOrCreatedEvent e)
	{
		if (!isBuilt || e.actions == null)
		{
			return;
		}
		
		// How many gems come in from above each column, to stack them above the board.
		Dictionary<int, int> incoming = new Dictionary<int, int>();
		foreach (GemAction action in e.actions)
		{
			if (action.type == GemAction.GemActionType.Created && !isOnBoard(action.sourceRow, action.sourceColumn))
			{
				int count;
				incoming.TryGetValue(action.targetColumn, out count);
				incoming[action.targetColumn] = count + 1;
			}
		}
		Dictionary<int, int> spawned = new Dictionary<int, int>();
		
		foreach (GemAction action in e.actions)
		{
			if (!isOnBoard(action.targetRow, action.targetColumn))
			{
				continue;
			}
			
			if (action.type == GemAction.GemActionType.Fallen)
			{
				gemFell(action);
			}
			else if (isOnBoard(action.sourceRow, action.sourceColumn))
			{
				gemCreatedInPlace(action);
			}
			else
			{
				int index;
				spawned.TryGetValue(action.targetColumn, out index);
				spawned[action.targetColumn] = index + 1;
				// The n gems of a column start in the n rows above the board, the first one highest.
				int startRow = index - incoming[action.targetColumn];
				gemCreatedAbove(action, startRow);
			}
		}
	}
	
	private void gemFell (GemAction action)
	{
		int sourceIndex = action.sourceColumn + action.sourceRow * boardWidth;
		UIGem gem = isOnBoard(action.sourceRow, action.sourceColumn) ? liveGemAt(sourceIndex) : null;
		
		if (gem != null)
		{
			takeGem(gem, sourceIndex);
		}
		else
		{
			// The view has no gem to move; the model's gem is shown falling from the source cell.
			gem = createGemFromModel(action.targetRow, action.targetColumn, GetPositionFor(action.sourceRow, action.sourceColumn));
			if (gem == null)
			{
				EventController.submitEvent(new AnimationCompletedEvent(new BoardPosition(action.targetRow, action.targetColumn)));
				return;
			}
		}
		
		placeGem(gem, action.targetRow, action.targetColumn);
		moveGemHome(gem, action.targetRow, action.targetColumn, false);
	}
	
	private void gemCreatedAbove (GemAction action, int startRow)
	{
		UIGem gem = createGem(action.createType, GetPositionFor(startRow, action.targetColumn));
		if (gem == null)
		{
			EventController.submitEvent(new AnimationCompletedEvent(new BoardPosition(action.targetRow, action.targetColumn)));
			return;
		}
		
		placeGem(gem, action.targetRow, action.targetColumn);
		moveGemHome(gem, action.targetRow, action.targetColumn, false);
	}
	
	/// <summary>
	/// A special gem from a match appears in the cell it was dropped in; the model does not wait
	/// for it. If it also fell in the same pass, the fall that follows moves it.
	/// </summary>
	private void gemCreatedInPlace (GemAction action)
	{
		UIGem gem = createGem(action.createType, GetPositionFor(action.targetRow, action.targetColumn));
		if (gem != null)
		{
			placeGem(gem, action.targetRow, action.targetColumn);
		}
	}
	
	private UIGem createGemFromModel (int row, int col, Vector3 position)
	{
		Board model = modelBoard(null);
		Gem gem = model != null ? model.getGem(row, col) : null;
		return gem != null ? createGem(gem.type, position) : null;
	}
	
	/// <summary>
	/// The model moves whole spaces (tile and gem together) for rotations, slides and space swaps,
	/// and each tile keeps its space. So every tile of the given cells, with the gem on it, goes to
	/// the cell its space now has, and takes that cell as its home and name. Nothing is animated
	/// here: the powers put the tiles down onto their homes.
	/// </summary>
	private void followMovedSpaces (List<int> indices)
	{
		List<UITile> movedTiles = new List<UITile>();
		List<UIGem> movedGems = new List<UIGem>();
		foreach (int index in indices)
		{
			movedTiles.Add(tiles[index]);
			movedGems.Add(gems[index]);
			tiles[index] = null;
			gems[index] = null;
		}
		
		for (int i = 0; i < indices.Count; i++)
		{
			UITile tile = movedTiles[i];
			UIGem gem = movedGems[i];
			
			int row = indices[i] / boardWidth;
			int col = indices[i] % boardWidth;
			if (tile != null && tile.assignedBoardSpace != null && isOnBoard(tile.assignedBoardSpace.row, tile.assignedBoardSpace.column))
			{
				row = tile.assignedBoardSpace.row;
				col = tile.assignedBoardSpace.column;
			}
			
			int target = col + row * boardWidth;
			Vector3 home = GetPositionFor(row, col);
			
			tiles[target] = tile;
			gems[target] = gem;
			if (tile != null)
			{
				tile.setNewHome(row, col, home);
				tile.name = tileName(row, col);
				tile.assignedGem = gem;
			}
			if (gem != null)
			{
				gem.assignedTile = tile;
				// A breaking gem keeps the cell it reports its end for.
				if (!gem.isMatching)
				{
					gem.setNewHome(row, col, home);
				}
			}
		}
	}
	
	public void onAreaRotated (AreaRotatedEvent e)
	{
		if (!isBuilt)
		{
			return;
		}
		followMovedSpaces(indicesOf(e.area));
	}
	
	public void onAreaSlided (AreaSlidedEvent e)
	{
		if (!isBuilt)
		{
			return;
		}
		followMovedSpaces(indicesOf(e.area));
	}
	
	/// <summary>
	/// The switch power swapped two neighbouring spaces: both tiles, with their gems, move over to
	/// their new cells.
	/// </summary>
	public void onBoardSpaceSwapped (BoardSpaceSwappedEvent e)
	{
		if (!isBuilt || !isOnBoard(e.sourceRow, e.sourceColumn) || !isOnBoard(e.targetRow, e.targetColumn))
		{
			return;
		}
		
		List<int> indices = new List<int>();
		indices.Add(e.sourceColumn + e.sourceRow * boardWidth);
		indices.Add(e.targetColumn + e.targetRow * boardWidth);
		followMovedSpaces(indices);
		
		foreach (int index in indices)
		{
			UITile tile = tiles[index];
			if (tile != null)
			{
				// The tile had started back to its old home when the swap was approved.
				LeanTween.cancel(tile.gameObject);
				tile.moveToHome();
			}
		}
	}
	
	#endregion
	
	#region Powers: raising, sliding and rotating tiles
	
	public void raiseArea (Area area)
	{
		foreach (int index in indicesOf(area))
		{
			if (tiles[index] != null)
			{
				tiles[index].raiseTile();
			}
		}
	}
	
	public void lowerArea (Area area)
	{
		foreach (int index in indicesOf(area))
		{
			if (tiles[index] != null)
			{
				tiles[index].lowerTile();
			}
		}
	}
	
	/// <summary>
	/// Ends the lift animations of an area at once, with every tile in its raised pose.
	/// </summary>
	public void cancelAllTileRaisings (Area area)
	{
		foreach (int index in indicesOf(area))
		{
			if (tiles[index] != null)
			{
				tiles[index].cancelRaise();
			}
		}
	}
	
	/// <summary>
	/// Shifts the raised tiles of a row or column, with their gems, by the drag (in world units)
	/// along the line; tiles pushed over one end come in at the other. Returns the number of whole
	/// cells the line is moved by, rounded to the nearest: positive to the right for a row and
	/// upward for a column.
	/// </summary>
	public int moveTiles (Area area, Vector2 offset)
	{
		if (!isBuilt || area == null)
		{
			return 0;
		}
		
		bool horizontal = area.width > area.height;
		Vector3 additional = horizontal ? new Vector3(offset.x, 0f, 0f) : new Vector3(0f, offset.y, 0f);
		foreach (int index in indicesOf(area))
		{
			if (tiles[index] != null)
			{
				tiles[index].move(additional);
			}
		}
		
		float cell = horizontal
			? (GetPositionFor(0, 1) - GetPositionFor(0, 0)).magnitude
			: (GetPositionFor(0, 0) - GetPositionFor(1, 0)).magnitude;
		float along = horizontal ? offset.x : offset.y;
		return cell > 0f ? Mathf.RoundToInt(along / cell) : 0;
	}
	
	/// <summary>
	/// Turns an area's tiles and gems by rotation about the root: the first call puts them under the
	/// root, keeping their places, and every call sets the root's rotation. resetParents puts them
	/// back.
	/// </summary>
	public void rotateTiles (Area area, Quaternion rotation, GameObject root)
	{
		if (!isBuilt || root == null)
		{
			return;
		}
		
		foreach (int index in indicesOf(area))
		{
			if (tiles[index] != null)
			{
				attachToRoot(tiles[index].transform, root.transform);
			}
			if (gems[index] != null)
			{
				attachToRoot(gems[index].transform, root.transform);
			}
		}
		root.transform.localRotation = rotation;
	}
	
	private void attachToRoot (Transform item, Transform root)
	{
		if (item.parent == root)
		{
			return;
		}
		rotatedObjects.Add(item);
		rotatedObjectParents.Add(item.parent);
		item.SetParent(root, true);
	}
	
	/// <summary>
	/// Puts every tile and gem that rotateTiles took under a root back under the board, where they
	/// are now; lowering the area then turns them straight.
	/// </summary>
	public void resetParents (Area area)
	{
		for (int i = 0; i < rotatedObjects.Count; i++)
		{
			Transform item = rotatedObjects[i];
			if (item != null)
			{
				Transform parent = rotatedObjectParents[i] != null ? rotatedObjectParents[i] : transform;
				item.SetParent(parent, true);
			}
		}
		rotatedObjects.Clear();
		rotatedObjectParents.Clear();
		
		if (!isBuilt)
		{
			return;
		}
		foreach (int index in indicesOf(area))
		{
			if (tiles[index] != null && tiles[index].transform.parent != tileRoot)
			{
				tiles[index].transform.SetParent(tileRoot, true);
			}
			if (gems[index] != null && gems[index].transform.parent != gemRoot)
			{
				gems[index].transform.SetParent(gemRoot, true);
			}
		}
	}
	
	#endregion
	
	#region Special gem effects
	
	/// <summary>
	/// The blast of a match-4 gem, centred on its cell.
	/// </summary>
	public void Explode3x3 (int row, int col)
	{
		spawnEffect(VFXEffects.Explode3x3, row, col, Quaternion.identity);
	}
	
	/// <summary>
	/// A beam running from the cell to both ends of its row (Left or Right) or its column (Up or
	/// Down).
	/// </summary>
	public void ExplodeLine (int row, int col, Direction dir)
	{
		if (!isOnBoard(row, col))
		{
			return;
		}
		
		bool vertical = dir.Vertical();
		Quaternion along = Quaternion.Euler(0f, 0f, vertical ? 90f : 0f);
		spawnEffect(VFXEffects.LightningEffect, row, col, along);
		if (vertical)
		{
			StartCoroutine(runEffectAlong(VFXEffects.LightningEffect, row - 1, col, -1, 0, along));
			StartCoroutine(runEffectAlong(VFXEffects.LightningEffect, row + 1, col, 1, 0, along));
		}
		else
		{
			StartCoroutine(runEffectAlong(VFXEffects.LightningEffect, row, col - 1, 0, -1, along));
			StartCoroutine(runEffectAlong(VFXEffects.LightningEffect, row, col + 1, 0, 1, along));
		}
	}
	
	/// <summary>
	/// Beams along both the row and the column of the cell.
	/// </summary>
	public void ExplodeCross (int row, int col)
	{
		ExplodeLine(row, col, Direction.Left);
		ExplodeLine(row, col, Direction.Up);
	}
	
	/// <summary>
	/// An arc that crawls from the cell in the given direction, cell by cell, to the board's edge.
	/// </summary>
	public void explodeSnake (int row, int col, Direction dir)
	{
		if (!isOnBoard(row, col))
		{
			return;
		}
		
		int dRow;
		int dCol;
		MoveByOne(0, 0, dir, out dRow, out dCol);
		StartCoroutine(runEffectAlong(VFXEffects.ElectricArc, row, col, dRow, dCol, Quaternion.Euler(0f, 0f, screenAngleOf(dir))));
	}
	
	/// <summary>
	/// The angle of a direction on screen, counter-clockwise from the right; Up is toward row 0.
	/// </summary>
	private static float screenAngleOf (Direction dir)
	{
		switch (dir)
		{
			case Direction.Up:
				return 90f;
			case Direction.Left:
				return 180f;
			case Direction.Down:
				return 270f;
			default:
				return 0f;
		}
	}
	
	/// <summary>
	/// Plays an effect on each cell from (row, col) on, one step of (dRow, dCol) at a time, until
	/// the board ends.
	/// </summary>
	private IEnumerator runEffectAlong (VFXEffects effect, int row, int col, int dRow, int dCol, Quaternion rotation)
	{
		while (isOnBoard(row, col))
		{
			spawnEffect(effect, row, col, rotation);
			row += dRow;
			col += dCol;
			yield return new WaitForSeconds(EFFECT_STEP_TIME);
		}
	}
	
	/// <summary>
	/// Plays one of the shared effects in front of a cell. Effects the front-end properties do not
	/// provide are skipped, as they only decorate.
	/// </summary>
	private GameObject spawnEffect (VFXEffects effect, int row, int col, Quaternion rotation)
	{
		if (!isOnBoard(row, col))
		{
			return null;
		}
		if (MainGameScreen.Instance == null || MainGameScreen.Instance.frontendProperties == null || MainGameScreen.Instance.frontendProperties.effectPrefabs == null)
		{
			return null;
		}
		GameObject prefab = effect.prefab;
		if (prefab == null)
		{
			return null;
		}
		return VFXSystem.createEffect(prefab, GetPositionFor(row, col) + Vector3.back * EFFECT_DEPTH, rotation);
	}
	
	#endregion
	
	#region Touches
	
	/// <summary>
	/// A touch on a cell goes to the gem there, or to the tile when the cell has no gem left
	/// (blockers for the switch power, empty cells for the hammer). Whoever takes it gets the rest
	/// of the touch.
	/// </summary>
	public bool onTouchBegin (Vector2 pos)
	{
		touchedGem = null;
		touchedTile = null;
		
		if (!isBuilt || Camera.main == null)
		{
			return false;
		}
		
		Vector3 point;
		int row;
		int col;
		if (!RaycastForSpace(Camera.main.ScreenPointToRay(pos), out point, out row, out col))
		{
			return false;
		}
		
		int index = col + row * boardWidth;
		UIGem gem = liveGemAt(index);
		if (gem != null)
		{
			if (gem.onTouchBegin(pos))
			{
				touchedGem = gem;
				return true;
			}
			return false;
		}
		
		UITile tile = tiles[index];
		if (tile != null && tile.onTouchBegin(pos))
		{
			touchedTile = tile;
			return true;
		}
		return false;
	}
	
	public void onTouchMove (Vector2 pos)
	{
		if (touchedGem != null)
		{
			touchedGem.onTouchMove(pos);
		}
		else if (touchedTile != null)
		{
			touchedTile.onTouchMove(pos);
		}
	}
	
	public void onTouchEnd ()
	{
		if (touchedGem != null)
		{
			touchedGem.onTouchEnd();
		}
		else if (touchedTile != null)
		{
			touchedTile.onTouchEnd();
		}
		touchedGem = null;
		touchedTile = null;
	}
	
	#endregion
	
	/// <summary>
	/// The board as the view shows it, in the model board's format: one line per row, "[]" for a
	/// cell without a gem, else the gem's kind. Gems playing their break animation count as gone.
	/// </summary>
	public override string ToString ()
	{
		string text = string.Empty;
		if (!isBuilt)
		{
			return text;
		}
		
		for (int row = 0; row < boardHeight; row++)
		{
			for (int col = 0; col < boardWidth; col++)
			{
				UIGem gem = liveGemAt(col + row * boardWidth);
				if (gem == null)
				{
					text += "[] ";
				}
				else
				{
					text += gem.type + " ";
				}
			}
			text += "\n";
		}
		return text;
	}
}
