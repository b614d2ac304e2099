/*
 * Keeps a rectangular grid of BoardSpace cells, each holding a tile and an optional gem, in a flat
 * row-major array, and offers bounds-checked lookups that return null outside the grid. Player
 * swaps are checked against adjacency, the match requirement, tile rules, pending animations and
 * any restricted interaction area before the two gems are exchanged, and rejected attempts are
 * reported through FailSwapEvent. doFall pulls gems toward GameController's gravity direction,
 * spawns new gems at the far edge and reports every move in a single GemFallenOrCreatedEvent. Swap
 * prediction copies the neighbourhood of a swap into a shared static buffer and counts runs, while
 * the findPossibleMatch family searches for hint moves.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Board : ReadOnlyBoard
{
	/// <summary>
	/// Flat row-major cell store: the cell at (row, column) is at index column + row * width, so on
	/// an 8-wide board row 2, column 3 is index 19.
	/// </summary>
	private BoardSpace[] board;
	/// <summary>
	/// Set by initializeFromLevel and passed to spawnNewGem when doFall refills empty cells.
	/// </summary>
	private Level level; 
	/// <summary>
	/// Both dimensions are overwritten by the constructor, so these defaults never reach a
	/// constructed board.
	/// </summary>
	private int boardWidth = 8;
	private int boardHeight = 8;
	/// <summary>
	/// Holds at most one power per PowerType, because add overwrites any existing entry with the
	/// same key.
	/// </summary>
	private Dictionary<PowerType, PowerBase> powers = new Dictionary <PowerType,PowerBase>();
	/// <summary>
	/// When true, swapGem refuses a swap of a non-special gem unless wouldCreateMatches reports a
	/// match.
	/// </summary>
	public bool mustMatchToSwap = true;	

	/// <summary>
	/// Filled by updatePossibleGems with the power gem types of the level, padded with plain gem
	/// types.
	/// </summary>
	public GemType[] possibleGemTypes;
	/// <summary>
	/// Written by doAfterSmallBreak with the type found at the source position just before the
	/// delayed onMatch call.
	/// </summary>
	public GemType lastCachedGemType;

	/// <summary>
	/// Allocates one BoardSpace per cell and gives each its (row, column) position; no tiles or
	/// gems are assigned here.
	/// </summary>
	public Board(int width, int height)
	{
		boardWidth = width;
		boardHeight = height;
		
		board = new BoardSpace[boardWidth * boardHeight];
		
		for(int r = 0; r < boardHeight; r++)
		{
			for(int c = 0; c < boardWidth; c++)
			{
				
				board[c + (r * boardWidth)] = new BoardSpace(r, c);
				
				
			}
		}
	}
	
	public string randomGem { get; private set; }
	public int width { get { return boardWidth; } }

	public int height { get { return boardHeight; } }

	/// <summary>
	/// Shortcut to the GameController singleton; doFall reads gravity, special-drop flags and the
	/// game mode controller through it.
	/// </summary>
	private GameController game { get{ return GameController.instance; } } 

	#region Powers
	public void add(PowerBase power) {
		// A null power is ignored; otherwise it replaces any power already registered for the same
		// type.
		if(power == null) return;
		
		powers[power.type] = power;
	}
	
	/// <summary>
	/// Each entry goes through add, so null entries are skipped and later duplicates of a type win.
	/// </summary>
	public void addAll(PowerBase[] powers) {
		foreach(var power in powers) add(power);
	}
	
	/// <summary>
	/// Returns the board's own dictionary rather than a copy, so changes made by the caller change
	/// the board's powers.
	/// </summary>
	public Dictionary<PowerType, PowerBase> getPowers() {
		return powers;
	}

	/// <summary>
	/// Collects every registered power type whose assigned gem type equals the argument; the result
	/// is an empty array when none match.
	/// </summary>
	public PowerType[] getPowerByGemType(GemType type) {
		var output = new List<PowerType>();

		foreach(PowerType p in powers.Keys) {
			if(powers[p].assignedGemType == type) {
				output.Add(p);
			}
		}
		
		return output.ToArray();
	}
	#endregion Powers

	#region Getters/Setters for tiles and gems
	
	/// <summary>
	/// A tile counts as cleared when its state equals the state it demotes to, meaning it has no
	/// further level to lose; cells without a tile are skipped, so a board with no tiles counts as
	/// cleared.
	/// </summary>
	public bool areAllTilesCleared() {
		for(int row = 0; row < boardHeight; row++) {
			for(int col = 0; col < boardWidth; col++) {
				var tile = getTile(row, col);
				if(tile == null) continue;
				
				var demotePathStatesTo = tile.state.DemotesTo();
				if(tile.state != demotePathStatesTo) return false;
			}
		}
		return true;
	}

	public List<BoardSpace> getBoardSpaces(Area area) {
		var spaces = new List<BoardSpace>();
		// Bounds are inclusive and traversal is row by row; a cell outside the board adds a null
		// entry because getBoardSpace returns null for it.
		for(int row = area.startY; row <= area.endY; row++)
			for(int col = area.startX; col <= area.endX; col++)
				spaces.Add(getBoardSpace(row, col));
		
		return spaces;
	}
	
	public BoardSpace getBoardSpace(BoardPosition pos) {
		return getBoardSpace(pos.row, pos.column);
	}

	public BoardSpace getBoardSpace(int row, int column) {
		if (row < 0 || row >= height) return null;
		if (column < 0 || column >= width) return null;
		return board[column + (row * width)];
	}
	
	/// <summary>
	/// Rows grow downward, so Down is row + 1 and Up is row - 1; any other direction value yields
	/// null.
	/// </summary>
	public BoardSpace getBoardSpace(int row, int column, Direction direction) {
		switch(direction) {
		case Direction.Down: return getBoardSpace(row+1, column);
		case Direction.Left: return getBoardSpace(row, column-1);
		case Direction.Right: return getBoardSpace(row, column+1);
		case Direction.Up: return getBoardSpace(row-1, column);
		default: return null;
		}
	}

	public Tile getTile(BoardPosition position) {
		return getTile(position.row, position.column);	
	}


	public Tile getTile(int row, int column) {
		if (row < 0 || row >= boardHeight) return null;
		if (column < 0 || column >= boardWidth) return null;
		
		return board[column + (row * width)].tile;
	}

	public Gem getGem(BoardPosition position)
	{
		return getGem(position.row, position.column);
	}

	public Gem getGem(int row, int column) {
		if (row < 0 || row >= boardHeight) return null;
        if (column < 0 || column >= boardWidth) return null;
		var space = board[column + (row * width)];
		return space != null ? space.gem : null;
	}

	/// <summary>
	/// Rewrites the space's stored position so it agrees with the cell it now occupies; a null
	/// space empties the cell, and out-of-range coordinates are ignored.
	/// </summary>
	public void setBoardSpace(BoardSpace space, int row, int column) {
		if (row < 0 || row >= boardHeight) return;
		if (column < 0 || column >= boardWidth) return;
		
		if(space != null) {
			space.position.row = row;
			space.position.column = column;
		}
		
		board[column + (row * width)] = space;
	}

	/// <summary>
	/// Links the gem back to its new space before storing it; passing null clears the cell without
	/// touching the previous gem's back-reference.
	/// </summary>
	public void setGem(Gem gem, int row, int column)
	{
		if (row < 0 || row >= boardHeight) return;
		if (column < 0 || column >= boardWidth) return;

        int index = column + (row * width);
		if(gem != null) 
			gem.assignedBoardSpace = board[index];
        board[index].gem = gem;
	}

	/// <summary>
	/// The tile must not be null, because its assignedBoardSpace is set before it is stored.
	/// </summary>
	public void setTile(Tile tile, int row, int column) {
		if (row < 0 || row >= boardHeight) return;
		if (column < 0 || column >= boardWidth) return;

		tile.assignedBoardSpace = board[column+ (row * width)];
		board[column+ (row * width)].tile = tile;
	}

	#endregion Getters/Setters for tiles and gems
	
	/// <summary>
	/// Scratch buffer shared by every Board instance: row 0 holds six cells along the swap axis,
	/// rows 1 and 2 hold five cells across it through each swapped gem, so its contents are only
	/// meaningful within a single call of wouldCreateMatches or doesSwapCreateMatches.
	/// </summary>
	private static Gem[,] s_CheckArrays = new Gem [3, 6];

	/// <summary>
	/// Compares types with power ignored; a Key as the first gem never counts as matching.
	/// </summary>
	private bool isSameType(Gem gem1, Gem gem2) {
		if(gem1 == null || gem2 == null) return false;
		if(gem1.type == GemType.Key) return false;
		
		if(gem1.type.typeIgnorePower() == gem2.type.typeIgnorePower()) return true;
		return false;
	}

	/// <summary>
	/// Visits cells in index order and updates each gem present.
	/// </summary>
	public void update() {
		for(int ii = 0; ii < width * height; ++ii) {
			if(board[ii] != null && board[ii].gem != null) board[ii].gem.update();
		}
	}
	
	/// <summary>
	/// Starts from the gem types of the level's final powers, skipping NotSet, then adds plain
	/// types named gem1, gem2 and so on, skipping names already present, until amountOfGemTypes is
	/// reached. Example: five types with powers on gem2 and gem4 adds gem1, gem3 and gem5.
	/// </summary>
	public void updatePossibleGems(Level level) {
		var possibleGems = new List<GemType>();
		level.finalPowers.forEach(p => {
			if(p != PowerType.NotSet) possibleGems.Add(p.gemType());
		});

		// Duplicates are removed before counting, so two powers on the same gem type use only one
		// slot.
		possibleGems = possibleGems.asSet();
		// When the powers already supply as many types as the level asks for or more, this is zero
		// or negative and nothing is added.
		int add = (level.amountOfGemTypes - possibleGems.Count);
		
		int gemIndex = 0;
		for(int ii = 0; ii < add; ii++) {
			var nextPossibleGemType = GemType.NotSet;
			bool isOkay = false;
			
			while(!isOkay) {
				// gemIndex keeps counting across iterations of the outer loop, so each name is
				// tried once; in the example, gem2 and gem4 are skipped on the way to gem3 and
				// gem5.
				nextPossibleGemType = ("gem" + (1 + gemIndex++)).fromString();
				isOkay = true;
				
				possibleGems.forEach(t => {
					if(t == nextPossibleGemType) isOkay = false;
				});
			}
			
			possibleGems.Add(nextPossibleGemType);
		}
		
		possibleGemTypes = possibleGems.ToArray();
	
	}

	/// <summary>
	/// Computes possibleGemTypes first, then stores the level for later refills, and only then
	/// hands the board to BoardFillUtility.fill.
	/// </summary>
	public void initializeFromLevel(Level level) {
		updatePossibleGems(level);
		
		this.level = level;
		
		BoardFillUtility.fill(this, level);
	}

	public Board createClone()
	{	
		// The clone copies only each tile's state and each gem's type into fresh objects; every
		// source cell must have a tile. Level, possible gem types and pending gem types are not
		// carried over.
		Board toRet = new Board(width, height);
		for(int r = 0; r < height; ++ r) {
			for(int c = 0; c < width; ++c) {
				int index = c + (r * width);
				toRet.board[index].tile = new Tile(toRet.board[index]);
				toRet.board[index].tile.state = board[index].tile.state;

				if(board[index].gem != null)
				{
					toRet.board[index].gem = new Gem(toRet.board[index]);
					toRet.board[index].gem.type = board[index].gem.type;
				}
				else
				{
					toRet.board[index].gem = null;
				}
			}

		}
		// The dictionary is new, but the PowerBase objects inside it are shared with the original
		// board.
		toRet.powers = new Dictionary<PowerType, PowerBase>(powers);
		return toRet;
	}

	#region SWAPPING GEMS

	/// <summary>
	/// Sends failure feedback for both gems; the target is given the opposite direction so each gem
	/// is told to move toward the other.
	/// </summary>
	public void playMissedSwap(int row, int column, Direction direction){
		var currentSpace = getBoardSpace(row, column);
		var targetSpace = getBoardSpace(row, column, direction);
		playMissedSwap(currentSpace, direction);
		playMissedSwap(targetSpace, direction.Opposite());
	}

	/// <summary>
	/// Emits nothing for an empty cell, a Key gem, a tile that forbids swapping, an already matched
	/// gem, a cell that is still animating, or a cell outside an active restricted interaction
	/// area.
	/// </summary>
	private void playMissedSwap(BoardSpace space, Direction direction) {
		if(space == null) return;
		
		var gem = space.gem;
		if(gem == null) return;
		if(gem.type == GemType.Key) return;
		
		var tile = space.tile;
		if(!tile.allowsSwap || gem.alreadyMatched) return;
		
		if(GameController.instance.isAnimationPending(space.position)) return;
        if (GameController.instance.currentRestrictedInteraction != null)
        {
            bool bContainsPosition = GameController.instance.currentRestrictedInteraction.allowedArea.isContained(space.position);
            if (GameController.instance.currentRestrictedInteraction != null && !bContainsPosition) return;
        }

		EventController.submitEvent(new FailSwapEvent(gem, direction));
	}

	/// <summary>
	/// Returns true when the swap, or a key use, was applied. The checks run in a fixed order: both
	/// cells exist, the source has a gem, the key case, the target has a gem, the match rule,
	/// special-gem limits, tile and matched state, pending animation at the target, then the
	/// restricted area.
	/// </summary>
	public bool swapGem(int row, int column, Direction direction)
	{
		BoardSpace currentSpace = getBoardSpace(row, column);
		BoardSpace targetSpace = getBoardSpace(row, column, direction);
		
		if(currentSpace == null || targetSpace == null) return false;
		
		// Check the current gem and target gem
		if(currentSpace == null || currentSpace.gem == null) {
			Debug.LogError("currentSpace == null || currentSpace.gem == null");
			return false;
		}
		
        // Do the lock swap
        if(currentSpace.gem.type == GemType.Key && targetSpace.tile.state == TileState.KeyedLock){
            // A Key moved toward a KeyedLock tile is used up whatever the target holds: the key
            // gem is removed, its break is announced and GameController.useKey is called, and no
            // gem is exchanged.
            currentSpace.gem = null;
			EventController.submitEvent(new AwaitingAnimationCompletedEvent(currentSpace.position));
            EventController.submitEvent(new SingleGemBreakEvent(currentSpace.position, GemType.Key));
            GameController.instance.useKey();
            return true;
        }

		// Reached only for non-key swaps, so an empty target rejects the swap.
		if(targetSpace.gem == null) return false;
		bool createsMatch = wouldCreateMatches(row, column, direction);
		// Ensure this swap makes a match, if we must match to get a swap.  If that's the order of the day, exit here if they don't match.
		if(!createsMatch && mustMatchToSwap && !currentSpace.gem.type.isSpecialGem()) return false;
		// Special gems that do not allow special swaps follow the same match rule as ordinary
		// gems, while those that allow it may swap without creating a match.
		if(currentSpace.gem.type.isSpecialGem() && !currentSpace.gem.type.allowsSpecialGemSwap() && !createsMatch  && mustMatchToSwap) return false;

		// A PowerGemMatch5 cannot be swapped onto another special gem; the target's type is
		// compared with its power ignored.
		if(currentSpace.gem.type == GemType.PowerGemMatch5 && GemTypeExtensions.isSpecialGem(targetSpace.gem.type.typeIgnorePower()))
			return false;
 
		// Ensure Tiles and Gems can be moved, and that Gems have not already been matched 
		if(!currentSpace.tile.allowsSwap || currentSpace.gem.alreadyMatched || !targetSpace.tile.allowsSwap || targetSpace.gem.alreadyMatched)
		{
			return false;
		}

		// Only the target cell is tested for a pending animation here.
		if(GameController.instance.isAnimationPending(targetSpace.position)) return false;
        
        // Make sure we're not violating the restricted interaction
        if (GameController.instance.currentRestrictedInteraction != null)
        {
            bool bContainsBase = GameController.instance.currentRestrictedInteraction.allowedArea.isContained(currentSpace.position);
            bool bContainsTarget = GameController.instance.currentRestrictedInteraction.allowedArea.isContained(targetSpace.position);

            if (GameController.instance.currentRestrictedInteraction != null)
            {
                if (!bContainsBase || !bContainsTarget)
                {
                    return false;
                }
            }

            // Announced only while a restricted interaction is active and both cells lie inside
            // its allowed area.
            EventController.submitEvent(new UserInteractionAcceptedEvent());
        }

		// Exchanges the gems and then repoints each gem's assignedBoardSpace, so findGem and later
		// setGem calls see the new cells.
		var originalGem = currentSpace.gem;
		currentSpace.gem = targetSpace.gem;
		targetSpace.gem = originalGem;
		
		targetSpace.gem.assignedBoardSpace = targetSpace;
		currentSpace.gem.assignedBoardSpace = currentSpace;

		// A StopWatch triggers its onMatch through a short-delay coroutine; the else branch means
		// only one StopWatch is fired per swap, the source one first.
		if(currentSpace.gem.type == GemType.StopWatch) {
			MainGameScreen.Instance.StartCoroutine(doAfterSmallBreak(currentSpace.gem, targetSpace.position, currentSpace.position, direction.Opposite()));
		}
		else if(targetSpace.gem.type == GemType.StopWatch) {
			MainGameScreen.Instance.StartCoroutine(doAfterSmallBreak(targetSpace.gem, currentSpace.position, targetSpace.position, direction));
		}
		
		// A special gem landing on the target cell that allows special swaps also fires its
		// onMatch through the same delay.
		if(targetSpace.gem.type.isSpecialGem() && targetSpace.gem.type.allowsSpecialGemSwap()) {
			MainGameScreen.Instance.StartCoroutine(doAfterSmallBreak(targetSpace.gem, currentSpace.position, targetSpace.position, direction));
		}

		// Both gems get their lastTouch stamped with the current game time.
		if(targetSpace.gem != null) targetSpace.gem.lastTouch = Time.time;
		if(currentSpace.gem != null) currentSpace.gem.lastTouch = Time.time;

		return true;
	}

	/// <summary>
	/// Runs as a coroutine on MainGameScreen.Instance. It records the type at the source position
	/// before waiting, so that cell must hold a gem at call time, then waits about a millisecond
	/// before calling onMatch with both positions and the direction.
	/// </summary>
	IEnumerator doAfterSmallBreak(Gem gem, BoardPosition sourcePosition, BoardPosition targetPosition, Direction direction) {
		lastCachedGemType = getBoardSpace(sourcePosition).gem.type;

		yield return new WaitForSeconds(0.001f);
		gem.onMatch(Gem.Action.Normal, this, sourcePosition, targetPosition, direction);
	}

	#endregion SWAPPING GEMS

	/// <summary>
	/// Runs one gravity pass: it creates pending special gems, moves each movable gem as far toward
	/// the landing edge as tiles allow, then refills empty cells at the far edge, collecting every
	/// change as a GemAction.
	/// </summary>
	public void doFall()
	{
		// make a List of the gems that we moved this pass
		List<GemAction> gemActions = new List<GemAction>();
		
		Direction gravityDirection = game.gravityDirection;
		
		int startRow;		// the row to start looping
		int endRow;			// the row to end looping
		int adjRow;			// the direction to step while looping (+1/-1)
		int startCol;		// the column to start looping
		int endCol;			// the column to end looping
		int adjCol;			// the direction to step while looping (+1/-1)

		// The outer counter walks along the gravity axis starting at the landing edge: for Down on
		// an 8-high board it goes 7, 6 down to 0. For Left and Right the outer counter is a column
		// index and the inner one a row index, which the loop body swaps back into r and c.
		switch (gravityDirection) {
			case Direction.Down:
			default:				
				startRow = boardHeight - 1;
				endRow = -1;
				adjRow = -1;
				startCol = 0;
				endCol = boardWidth;
				adjCol = 1;
				break;
			case Direction.Up:
				startRow = 0;
				endRow = boardHeight;
				adjRow = 1;
				startCol = 0;
				endCol = boardWidth;
				adjCol = 1;
				break;
			case Direction.Left:
				startRow = 0;
				endRow = boardWidth;
				adjRow = 1;
				startCol = 0;
				endCol = boardHeight;
				adjCol = 1;
				break;
			case Direction.Right:
				startRow = boardWidth - 1;
				endRow = -1;
				adjRow = -1;
				startCol = 0;
				endCol = boardHeight;
				adjCol = 1;
				break;
		}
		
		// optimisation: for vertical fall just cache flags of columns, to eliminate second fall
		bool[] columnFell = new bool[boardWidth];
		// New bool arrays already start false; this loop only restates that for columnFell.
		for (int i = 0; i < boardWidth; i++)
			columnFell[i] = false;
		bool[] rowFell = new bool[boardHeight];
		
		// walk the board in the direction we want to pull the gems, then pull them if they can be pulled.
		for (int row=startRow; row != endRow; row += adjRow) {
			// Because the walk starts at the landing edge, gems nearer that edge settle first,
			// which frees cells for the gems processed after them in the same pass.
			for (int col=startCol; col != endCol; col += adjCol) {
				int r, c;
				if (gravityDirection.Vertical()) {
					r = row;
					c = col;
				}
				else {
					r = col;
					c = row;
				}
				
				var gridSpace = getBoardSpace(r,c);
				// A cell with a pending special gem gets that gem created only when special drops
				// are enabled, the cell is not animating, L, T and X gems are not disabled, and
				// the game mode allows the type; otherwise the pending type is kept and retried on
				// the next pass.
				if (gridSpace != null && gridSpace.pendingGemType != GemType.NotSet && game.canGemDropSpecialGems && !GameController.instance.isAnimationPending(new BoardPosition(r, c))) {
					bool ltxDisabled = game.disableMatchLTX && (gridSpace.pendingGemType == GemType.PowerGemMatchL || gridSpace.pendingGemType == GemType.PowerGemMatchT || gridSpace.pendingGemType == GemType.PowerGemMatchX);
					if(!ltxDisabled && game.gameModeController.allowsPendingGemType(gridSpace.pendingGemType, gridSpace.position)) {
						gridSpace.gem = new Gem(gridSpace);
						gridSpace.gem.type = gridSpace.pendingGemType;
						gridSpace.gem.action = gridSpace.gem.actionByGemType();
						GemAction action = new GemAction(GemAction.GemActionType.Created);
						action.setSourcePos(r, c);
						action.setTargetPos(r, c);
						action.createType = gridSpace.gem.type;
						gemActions.Add(action);
						
						// remove the special gem's pending type!
						gridSpace.pendingGemType = GemType.NotSet;
					}
				}
				
				// The fall logic below reads the same space as gridSpace without a null check, so
				// it relies on every in-range cell holding a BoardSpace.
				var gemInQuestion = gridSpace;
				
				// if this space has a gem, and it can fall, and the tile is appropriate
				if (gemInQuestion.gem != null && gemInQuestion.gem.canFall && gemInQuestion.tile.canGemFall) {
					// The scan steps toward the landing edge until it reaches startRow; for Down,
					// a gem in row 3 checks rows 4, 5, 6 and 7. An empty cell that can hold a gem
					// becomes the new landing spot; occupied or unusable cells end the scan unless
					// their tile lets gems pass through.
					int newRow = row;				// start at the original position
					int fallToRow = row;			// empty until we find an open space
					
					// check each space below this gem
					while (newRow != startRow) {
						newRow -= adjRow;
						
						// get the position relative to the column direction
						BoardSpace checkingSpace;
						if (gravityDirection.Vertical())
							checkingSpace = getBoardSpace(newRow, c);
						else
							checkingSpace = getBoardSpace(r, newRow);
						
						// see if an open gem slot
						// if this is the original gem, then I can stay there, otherwise
						// this space must hold the gem and not have a gem in it to be of any interest
						if (checkingSpace.gem == null) 
						{
							// The first empty cell found must satisfy canHoldGem; once the gem
							// already has a landing spot, further cells only need
							// canHoldGemIgnoreTimeout.
							if ((fallToRow == row && checkingSpace.tile.canHoldGem) ||
								(fallToRow != row && checkingSpace.tile.canHoldGemIgnoreTimeout))
							{
								fallToRow = newRow;		// found a space for this gem to move to!
								continue;
							}
						}
		
						// else, space is occupied
						// see if we can continue checking below this space
						if (checkingSpace.tile.gemCanPassThrough)
							continue;		// else stop checking
						else
							break;
					}

					if (fallToRow != row)		// if we were able to move the gem, move it!
					{
						// A gem only moves if nothing in its column (its row, for horizontal gravity)
						// is animating, or if this pass has already moved that line. Without the columnFell check, the first
						// move's own AwaitingAnimationCompletedEvent could block the rest of the
						// column in the same pass. columnFell is indexed by column and is set only
						// in the vertical branch; rowFell does the same for horizontal gravity.
						if (gravityDirection.Vertical() ? (!isAnythingInColumnBelowMoving(c) || columnFell[c]) : (!isAnythingInRowMoving(r) || rowFell[r])) {
							// The source is emptied before setGem places the gem, and each move
							// posts an AwaitingAnimationCompletedEvent for the landing cell and
							// records a Fallen action from source to target.
							Gem tempGem = gemInQuestion.gem;

							gemInQuestion.gem = null;

							if (gravityDirection.Vertical()) {
								setGem(tempGem, fallToRow, c);

								EventController.submitEvent(new AwaitingAnimationCompletedEvent(new BoardPosition(fallToRow, c)));

								// we moved this column
								columnFell[c] = true;

								
								setGem(null, row, c);
								var action = new GemAction(GemAction.GemActionType.Fallen);
								action.setSourcePos(r, c);
								action.setTargetPos(fallToRow, c);
								gemActions.Add(action);
							}
							else {
								setGem(tempGem, r, fallToRow);
								EventController.submitEvent(new AwaitingAnimationCompletedEvent(new BoardPosition(r, fallToRow)));
								rowFell[r] = true;

								setGem(null, r, c);
								var action = new GemAction(GemAction.GemActionType.Fallen);
								action.setSourcePos(r, c);
								action.setTargetPos(r, fallToRow);
								gemActions.Add(action);
							}

						}
					}
				}
			}
		}

		// after all that gem's been moved. check to see if the new top gems should add new gems into the game.
		for (int col=startCol; col != endCol; col += adjCol) {
			// Refill walks each line from the far edge back toward the landing edge; for Down on
			// an 8-high board the start is -1 - (-1) = 0 and the stop is 7 + 1 = 8, so rows 0 to
			// 7. Empty holdable non-animating cells are filled, pass-through tiles are skipped,
			// and the first other cell ends that line.
			for(int row = endRow - adjRow; row != startRow - adjRow; row -= adjRow) {

				int r, c;
				if (gravityDirection.Vertical()) {
					r = row;
					c = col;
				}
				else {
					r = col;
					c = row;
				}

				var boardSpace = getBoardSpace(r, c);
				if(boardSpace.gem == null && boardSpace.tile.canHoldGem && !GameController.instance.isAnimationPending(new BoardPosition(r, c))) {
					gemActions.Add(game.gameModeController.spawnNewGem(boardSpace, level, this));
				}
				else if(boardSpace.tile.gemCanPassThrough)
					continue;
				else
					break;
			}
		}

		// All created, fallen and spawned actions of the pass go out in one event, even when the
		// list is empty.
		EventController.submitEvent(new GemFallenOrCreatedEvent(gemActions));
	}

	/// <summary>
	/// True as soon as any cell in the column has a pending animation; the whole column is checked,
	/// not only the cells below.
	/// </summary>
	private bool isAnythingInColumnBelowMoving(int column) {
		var toRet = false;
		
		for(int row = 0; row < height; row++) {
			toRet = GameController.instance.isAnimationPending(new BoardPosition(row, column));
			if(toRet) break;
		}
		
		return toRet;
	}	

	/// <summary>
	/// Row counterpart of isAnythingInColumnBelowMoving, used for horizontal gravity.
	/// </summary>
	private bool isAnythingInRowMoving(int row) {
		for(int col = 0; col < width; col++)
			if(GameController.instance.isAnimationPending(new BoardPosition(row, col))) return true;
		return false;
	}

	/// <summary>
	/// Predicts whether swapping the gem at (row, column) with its neighbour in the given direction
	/// forms a line of three. Both gems must be on the board and exactly one step apart; otherwise
	/// it logs an error and returns false.
	/// </summary>
	public bool wouldCreateMatches(int row, int column, Direction direction) {
		var current = getBoardSpace(row, column);
		var target = getBoardSpace(row, column, direction);

		if(current == null || target == null) return false;
		if(current.gem == null || target.gem == null) return false;
		
	    int col1, col2, row1, row2;
		// Positions come from each gem's own stored row and column rather than from the arguments.
		if(findGem(current.gem, out row1, out col1) && findGem(target.gem, out row2, out col2)) {
			if(Mathf.Abs(col2 - col1) + Mathf.Abs(row2 - row1) != 1) {
				Debug.LogError("Potental swaps MUST be adjacent.");
				return false;
			}
			
			// For a horizontal swap, buffer row 0 copies the shared row from firstCol - 2 to
			// firstCol + 3, and rows 1 and 2 copy the columns of the two gems from row1 - 2 to
			// row1 + 2. A vertical swap does the same with rows and columns exchanged.
			if(row1 == row2) {
				int firstCol = Mathf.Min(col1, col2);
				for(int c = -2; c <= 3; ++c)
					s_CheckArrays[0, c+2] = getGem(row1, firstCol+c);
				
				for(int r = -2; r <= 2; ++r) {
					s_CheckArrays[1, r+2] = getGem(row1 + r, col1);
					s_CheckArrays[2, r+2] = getGem(row1 + r, col2);
				}
			}
			else {
				int firstRow = Mathf.Min(row1, row2);
				for(int r = -2; r <= 3; ++r)
					s_CheckArrays[0, r+2] = getGem(firstRow+r, col1);
				
				for(int c = -2; c <= 2; ++c) {
					s_CheckArrays[1, c+2] = getGem(row1, col1 + c);
					s_CheckArrays[2, c+2] = getGem(row2, col1 + c);
				}
			}	
			
			// Rows 1 and 2 hold only five cells, so slot 5 is cleared to keep a gem left from an
			// earlier call from extending a run.
			s_CheckArrays[1, 5] = null;
			s_CheckArrays[2, 5] = null;
			
			// Simulate the swap by replacing one of the gems
			
			
			for(int ii = 0; ii < 3; ++ii) {
				// Only slots 2 and 3 can hold the swapped gems: both sit there in row 0, and each
				// cross line has its swapped gem in slot 2.
				for(int jj = 2; jj < 4; ++jj) {
					if(s_CheckArrays[ii,jj] == current.gem) s_CheckArrays[ii,jj] = target.gem;
					else if(s_CheckArrays[ii,jj] == target.gem) s_CheckArrays[ii,jj] = current.gem;
				}
			}
			
			// We've copied the two rows or columns containing gems to be swapped.
			// Now just run a match count over all the arrays.
			for (int arrayToCheck = 0; arrayToCheck < 3; ++arrayToCheck) {
				// Counts consecutive matching neighbour pairs; two pairs in a row mean three equal
				// gems. Example: row 0 after the swap reads A, B, R, R, R, C, so slots 2-3 give
				// one pair and slots 3-4 a second, and the method returns true.
				int matches = 0;
				for (int pos = 0; pos < 5; ++pos) {
					if(wouldMatch(s_CheckArrays[arrayToCheck, pos], s_CheckArrays[arrayToCheck, pos + 1])) {
						matches++;
						if(matches >= 2) return true;
					}
					else matches = 0;
				}
			}

			// Find if there's a null gem that could become a 3-match.
			// We check in each direction from each non-matching Gem.
			// If there's a match on the other side of the missing
			// gem we don't need to check for it (though it can't hurt).
	
			for (int i = 0; i < 2; ++i) {
				// For each swapped cell, each of its four diagonal neighbours is examined together
				// with that neighbour's own four diagonals, the swapped cell itself excluded. If
				// every examined cell holds a gem matching the gem moving into the swapped cell,
				// the method returns true; an empty or off-board cell counts as not matching.
				int checkRow = i == 0 ? row1 : row2;
				int checkCol = i == 0 ? col1 : col2;
				Gem matchGem = i == 0 ? target.gem : current.gem;
	
				for (int j = 0; j < 4; ++j) {
					int sparseRow = checkRow + (j%2 == 0 ? -1 : 1);
					int sparseCol = checkCol + (j/2 == 0 ? -1 : 1);
					bool foundSpace = false;
					
					for (int k = 0; k < 5; ++k) {
						int locRow = sparseRow;
						int locCol = sparseCol;
						if (k < 4) {
							locRow += (k%2==0 ? -1 : 1);
							locCol += (k/2==0 ? -1 : 1);
						}
						if(locRow == checkRow && locCol == checkCol) continue;	
						if(wouldMatch(matchGem, getGem(locRow, locCol))) continue;
						
						foundSpace = true;
						break;
					}
					
					if (!foundSpace)
						return true;
				}
			}
			
			return false;
		}
		else {
			Debug.LogError("Swaps must include gems that are currently on the board.");
			return false;
		}
		
	}
	
	/// <summary>
	/// Tries the hint strategies in a fixed order and returns the first non-null result, or null
	/// when none finds a move.
	/// </summary>
	public PossibleMatch findPossibleMatch() {
		PossibleMatch possible = null;

		possible = findPossibleMatch1();
		if(possible != null) return possible;

		possible = findPossibleMatchX();
		if(possible != null) return possible;
		
		possible = findPossibleMatchWildcard();
		if(possible != null) return possible;

		possible = findPossibleMatchFalling();
		if(possible != null) return possible;
		
		return null;
	}
	
	/// <summary>
	/// For each swappable, matchable gem, looks for a same-type partner next to it or one cell
	/// beyond along a row or column. It then picks a cell that would complete the line and returns
	/// a hint for that cell, column first, when a same-type gem sits beside it.
	/// </summary>
	private PossibleMatch findPossibleMatch1() {
		for (int r = 0; r < height; ++r) {
			for (int c = 0; c < width; ++c) {
				Gem targetGem = getGem(r, c);
				if (targetGem == null || !targetGem.isMatchable() || getTile(r, c) == null || !getTile(r, c).allowsSwap)
					continue;
				
				// Check each direction for pairs
				for (int i = 0; i < 4; ++i) {
					// Start from the target Gem and try to find adjacent pairs
					bool isVert = (i%2==0);
					bool isPositive = (i/2==0);
					Gem g = (isVert ? getGem(r, (isPositive ? c+1 : c+2)) : getGem((isPositive ? r+1 : r+2), c));
					Tile t = (isVert ? getTile(r, (isPositive ? c+1 : c+2)) : getTile((isPositive ? r+1 : r+2), c));
					if(g == null || targetGem.type.typeIgnorePower() != g.type.typeIgnorePower() || !g.isMatchable() || t == null || !t.allowsSwap) continue;
					
					// One match found, try to find a match around it
					for (int firstGem = 0; firstGem < (isPositive ? 2 : 1); ++firstGem) {
						
						// An adjacent pair has two completion cells, one before and one after the
						// pair; a pair with a gap has only the gap. Example: R at (4, 2) and (4,
						// 3) gives completion cells (4, 1) and (4, 4).
						int secondRow = (isVert ? r : (isPositive ? (firstGem == 0 ? r-1 : r+2) : r+1));
						int secondCol = (isVert ? (isPositive ? (firstGem == 0 ? c-1 : c+2) : c+1) : c);
						BoardSpace secondSpace = getBoardSpace(secondRow, secondCol);
						
						if(secondSpace == null || secondSpace.tile == null || !secondSpace.tile.allowsSwap || secondSpace.gem == null || !secondSpace.gem.isMatchable()) continue;
						
						// Checks the two neighbours of the completion cell across the line and,
						// for adjacent pairs, the cell beyond it along the line. In the example,
						// an R at (3, 4) above (4, 4) yields PossibleMatch(4, 4).
						for (int j = 0; j < (isPositive ? 3 : 2); ++j) {
							int checkRow = secondRow;
							int checkCol = secondCol;
							if (isVert) {
								if (j == 0) --checkRow;
								else if (j == 1) ++checkRow;
								else if (firstGem == 0) --checkCol;
								else ++checkCol;
							}
							else {
								if (j == 0) --checkCol;
								else if (j == 1) ++checkCol;
								else if (firstGem == 0) --checkRow;
								else ++checkRow;
							}
							BoardSpace checkSpace = getBoardSpace(checkRow, checkCol);
							if(checkSpace == null || checkSpace.tile == null || !checkSpace.tile.allowsSwap || checkSpace.gem == null || !checkSpace.gem.isMatchable()) continue;
						
							if(checkSpace.gem.type.typeIgnorePower() != targetGem.type.typeIgnorePower()) continue;
							return new PossibleMatch(secondCol, secondRow);
						}
					}
				}
			}
		}
		return null;
	}
	
	private PossibleMatch findPossibleMatchX() 
	{
		BoardSpace[] centerSpot = new BoardSpace [5];
		// Examines each interior cell with its four diagonal corners; all five must be swappable
		// and matchable, and exactly one corner may differ in type from the centre.
		for (int r = 1; r < height - 1; ++r) {
			for (int c = 1; c < width - 1; ++c) {
				centerSpot[0] = getBoardSpace(r, c);
				centerSpot[1] = getBoardSpace(r-1, c-1);
				centerSpot[2] = getBoardSpace(r-1, c+1);
				centerSpot[3] = getBoardSpace(r+1, c-1);
				centerSpot[4] = getBoardSpace(r+1, c+1);
				
				// The centre's raw type is kept, but comparisons below ignore power on both sides.
				if(centerSpot[0] != null && centerSpot[0].gem != null && centerSpot[0].gem.isMatchable() && centerSpot[0].tile != null && centerSpot[0].tile.allowsSwap) {
					GemType matchType = centerSpot[0].gem.type;
					int numDiff = 0;
					int theDiff = -1;
					int newCenterRow = -1, newCenterCol = -1;
					bool lostMatch = false;
					for(int i = 1; i < 5; ++i) {
						if(centerSpot[i] == null || centerSpot[i].gem == null || !centerSpot[i].gem.isMatchable() || centerSpot[i].tile == null || !centerSpot[i].tile.allowsSwap) {
							lostMatch = true;
							break;
						}
						if(centerSpot[i].gem.type.typeIgnorePower() != matchType.typeIgnorePower()) {
							numDiff++;
							theDiff = i;
						}
					}
					
					if(lostMatch) continue;
					
					// The odd corner becomes the new centre. Example: centre R at (3, 3), corners
					// (2, 2), (2, 4) and (4, 2) also R, and (4, 4) G, so the new centre is (4, 4).
					switch(theDiff) {
					case 4:
						newCenterRow = r+1;
						newCenterCol = c+1;
						break;
					case 3:
						newCenterRow = r+1;
						newCenterCol = c-1;
						break;
					case 2:
						newCenterRow = r-1;
						newCenterCol = c+1;
						break;
					case 1:
						newCenterRow = r-1;
						newCenterCol = c-1;
						break;
					default:
						continue;
					}
					
					// With no differing corner theDiff stays -1 and the default branch has already
					// skipped the cell; this rejects two or more differing corners.
					if(numDiff != 1 || theDiff <= 0) continue;
					
					// The new centre's neighbours are checked in the order up, right, down, left,
					// and the first one holding the match type is returned as the hint; these need
					// a tile but not swappability. In the example, an R at (3, 4) gives
					// PossibleMatch(4, 3).
					BoardSpace[] matchingGems = new BoardSpace[4];
					matchingGems[0] = getBoardSpace(newCenterRow - 1, newCenterCol);
					matchingGems[1] = getBoardSpace(newCenterRow, newCenterCol + 1);
					matchingGems[2] = getBoardSpace(newCenterRow + 1, newCenterCol);
					matchingGems[3] = getBoardSpace(newCenterRow, newCenterCol - 1);
					for(int m = 0; m < 4; ++m) {
						if(matchingGems[m] != null && matchingGems[m].gem != null && matchingGems[m].gem.type.typeIgnorePower() == matchType.typeIgnorePower() && matchingGems[m].tile != null) {

							switch(m) {
							case 3:
								return new PossibleMatch(newCenterCol - 1, newCenterRow);
							case 2:
								return new PossibleMatch(newCenterCol, newCenterRow+1);
							case 1:
								return new PossibleMatch(newCenterCol+1, newCenterRow);
							case 0:
								return new PossibleMatch(newCenterCol, newCenterRow - 1);
							}
						}
					}
				}
			}
		}
		return null;
		
	}
	
	private PossibleMatch findPossibleMatchWildcard() {

		for(int r = 0; r < height; ++r) {
			for(int c = 0; c < width; ++c) {
				var gem = getGem(r, c);
			}
		}
		return null;
	}
	
	private PossibleMatch findPossibleMatchFalling() {
		for(int row = 0; row < height; row++) {
			for(int col = 0; col < width; col++) {
				var gem = getGem(row, col);
				if(gem != null) {
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Reads the gem's own stored row and column; a null or off-board gem yields -1, -1 and false.
	/// </summary>
	public bool findGem(Gem gem, out int posY, out int posX) {
		if(gem != null && gem.isOnBoard) {
			posY = gem.row;
			posX = gem.column;
			return true;
		}
		
		posY = -1;
		posX = -1;
		return false;
	}
	
	/// <summary>
	/// The tile must not be null; an off-board tile yields -1, -1 and false.
	/// </summary>
	public bool findTile(Tile tile, out int posY, out int posX) {
		if(tile.isOnBoard) {
			posY = tile.row;
			posX = tile.column;
			return true;
		}
		
		posY = -1;
		posX = -1;
		return false;
	}

	/// <summary>
	/// Takes the column first, unlike getGem, and returns NotSet for an empty or out-of-range cell.
	/// </summary>
	public GemType getGemType(int posX, int posY) {
		var gem = getGem(posY, posX);
		if(gem == null) return GemType.NotSet;
		return gem.type;
	}
	
	/// <summary>
	/// Types are compared with power ignored, and a Key as the first argument never matches.
	/// </summary>
	private bool wouldMatch(GemType gemType1, GemType gemType2) {
		return gemType1.typeIgnorePower() == gemType2.typeIgnorePower() && gemType1 != GemType.Key;
	}
	
	private bool wouldMatch(Gem gem1, Gem gem2) {
		if(gem1 == null) return false;
		if(gem2 == null) return false;
		
		return wouldMatch(gem1.type, gem2.type);
	}

	private bool wouldMatch(GemType gemType1, Gem gem2) {
		if(gem2 == null) return false;
		
		return wouldMatch(gemType1, gem2.type);
	}

	/// <summary>
	/// Reports whether gemType placed at (r, c) would complete a vertical or horizontal three in
	/// one of these patterns: two before the cell, one on each side, or two after it. The cell
	/// itself is not read. Example: R at (r - 1, c) and (r + 1, c) returns true.
	/// </summary>
	public bool wouldMatchAt(GemType gemType, int r, int c) {
		if(wouldMatch(gemType, (getGem(r-1, c)))) {
			if(wouldMatch(gemType, (getGem(r-2, c))) 
				|| wouldMatch(gemType, (getGem(r+1, c)))) return true;
			}
		else if(wouldMatch(gemType, (getGem(r+1, c)))
			&& wouldMatch(gemType, (getGem(r+2, c)))) return true;
		
		if(wouldMatch(gemType, (getGem(r, c-1)))) {
			if(wouldMatch(gemType, (getGem(r, c-2))) 
				|| wouldMatch(gemType, (getGem(r, c+1)))) return true;
		}
		else if(wouldMatch(gemType, (getGem(r, c+1)))
			&& wouldMatch(gemType, (getGem(r, c+2)))) return true;
		
		return false;
	}
	
	/// <summary>
	/// Delegates the full board scan to MatchTypeExtensions.scanForAllMatchTypes;
	/// ignoreAnimationState is passed through unchanged.
	/// </summary>
	public List<Match> findMatches(bool ignoreAnimationState = false) {
		return MatchTypeExtensions.scanForAllMatchTypes(this, ignoreAnimationState);
	}

	public int MatchAllGems(MatchStyle matchStyle, bool showPuff = false) {
		var matchCount = 0;

		for(int row = 0; row < height; row++) {
			for(int col = 0; col < width; col++) {
				var gem = getGem(row, col);
				if(gem == null || !gem.isMatchable()) continue;
				
				if(showPuff) {
				}
			}
		}
		
		return matchCount;
	}

	public int MatchAllGemsOfType(GemType type, MatchStyle matchStyle, bool showPuff = false) {
		var matchCount = 0;
		
		for(int row = 0; row < height; row++) {
			for(int col = 0; col < width; col++) {
				var gem = getGem(row, col);
				if(gem == null || gem.type.typeIgnorePower() != type.typeIgnorePower() || !gem.isMatchable()) continue;

				if(showPuff) {
				}
			}
		}

		return matchCount;
	}

	public bool doesSwapCreateMatches(Gem gem1, Gem gem2) {

		int col1, col2, row1, row2;
		// Uses the same algorithm and shared buffer as wouldCreateMatches, but takes the two gems
		// directly, with gem1 in the role of the moving gem.
		if(findGem(gem1, out row1, out col1) && findGem(gem2, out row2, out col2)) {
			if(Mathf.Abs(col2 - col1) + Mathf.Abs(row2 - row1) != 1) {
				Debug.LogError("Potental swaps MUST be adjacent.");
				return false;
			}
			
			if(row1 == row2) {
				int firstCol = Mathf.Min(col1, col2);
				for(int c = -2; c <= 3; ++c)
					s_CheckArrays[0, c+2] = getGem(row1, firstCol+c);
				
				for(int r = -2; r <= 2; ++r) {
					s_CheckArrays[1, r+2] = getGem(row1 + r, col1);
					s_CheckArrays[2, r+2] = getGem(row1 + r, col2);
				}
			}
			else {
				int firstRow = Mathf.Min(row1, row2);
				for(int r = -2; r <= 3; ++r)
					s_CheckArrays[0, r+2] = getGem(firstRow+r, col1);
				
				for(int c = -2; c <= 2; ++c) {
					s_CheckArrays[1, c+2] = getGem(row1, col1 + c);
					s_CheckArrays[2, c+2] = getGem(row2, col1 + c);
				}
			}	
			
			s_CheckArrays[1, 5] = null;
			s_CheckArrays[2, 5] = null;
			
			// Simulate the swap by replacing one of the gems
			
			
			for(int ii = 0; ii < 3; ++ii) {
				for(int jj = 2; jj < 4; ++jj) {
					if(s_CheckArrays[ii,jj] == gem1) s_CheckArrays[ii,jj] = gem2;
					else if(s_CheckArrays[ii,jj] == gem2) s_CheckArrays[ii,jj] = gem1;
				}
			}
			
			// We've copied the two rows or columns containing gems to be swapped.
			// Now just run a match count over all the arrays.
			for (int arrayToCheck = 0; arrayToCheck < 3; ++arrayToCheck) {
				int matches = 0;
				for (int pos = 0; pos < 5; ++pos) {
					if(wouldMatch(s_CheckArrays[arrayToCheck, pos], s_CheckArrays[arrayToCheck, pos + 1])) {
						matches++;
						if(matches >= 2) return true;
					}
					else matches = 0;
				}
			}

			// Find if there's a null gem that could become a 3-match.
			// We check in each direction from each non-matching Gem.
			// If there's a match on the other side of the missing
			// gem we don't need to check for it (though it can't hurt).
	
			for (int i = 0; i < 2; ++i) {
				int checkRow = i == 0 ? row1 : row2;
				int checkCol = i == 0 ? col1 : col2;
				Gem matchGem = i == 0 ? gem2 : gem1;
	
				for (int j = 0; j < 4; ++j) {
					int sparseRow = checkRow + (j%2 == 0 ? -1 : 1);
					int sparseCol = checkCol + (j/2 == 0 ? -1 : 1);
					bool foundSpace = false;
					
					for (int k = 0; k < 5; ++k) {
						int locRow = sparseRow;
						int locCol = sparseCol;
						if (k < 4) {
							locRow += (k%2==0 ? -1 : 1);
							locCol += (k/2==0 ? -1 : 1);
						}
						if(locRow == checkRow && locCol == checkCol) continue;	
						if(wouldMatch(matchGem, getGem(locRow, locCol))) continue;
						
						foundSpace = true;
						break;
					}
					
					if (!foundSpace)
						return true;
				}
			}
			
			return false;
		}
		else {
			Debug.LogError("Swaps must include gems that are currently on the board.");
			return false;
		}
		
	}
	
	/// <summary>
	/// Exchanges whole BoardSpace objects, so tiles, gems and pending types move together, and
	/// setBoardSpace rewrites their stored positions; both coordinates are expected to be on the
	/// board.
	/// </summary>
	public void swapSpace(int r, int c, int targetR, int targetC) {
		BoardSpace one = getBoardSpace(r, c);
		BoardSpace two = getBoardSpace(targetR, targetC);
		
		setBoardSpace(one, targetR, targetC);
		setBoardSpace(two, r, c);

	}
	
	/// <summary>
	/// Produces one text line per row, with "[]" for empty cells and gem type names otherwise, each
	/// followed by a space.
	/// </summary>
	public override string ToString() {
		var toRet = string.Empty;
		
		for(int row = 0; row < height; row++) {
			for(int col = 0; col < width; col++) {
					var gem = getGem(row, col);
					if(gem == null)
						toRet += "[] ";
					else
						toRet += gem.type + " ";
			}
			toRet += "\n";
		}

		return toRet;
	}
	
	/// <summary>
	/// Visits gems row by row and stops as soon as the callback returns false.
	/// </summary>
	public void forEachGem(System.Func<Gem, bool> action) {
		for(int row = 0; row < height; row++) {
			for(int col = 0; col < width; col++) {
				BoardSpace space = getBoardSpace(row, col);
				if (space.gem != null)
				{
					if (!action(space.gem))
						return;
				}
			}
		}
	}

	/// <summary>
	/// Tile.keyedLockRow and keyedLockCol hold the lock's top-left cell, with -1 meaning there is
	/// no lock. The lock covers a 2x2 block, and the area bounds are inclusive. Example: a lock at
	/// (3, 4) covers rows 3-4 and columns 4-5, so an area spanning rows 0-3 and columns 5-7
	/// contains it.
	/// </summary>
	public bool isLockInArea(Area currentArea) {
		if(Tile.keyedLockCol == -1 || Tile.keyedLockRow == -1) return false;
		for(int row=currentArea.startY; row <= currentArea.endY; row++) {
			for(int col=currentArea.startX; col <= currentArea.endX; col++) {

				bool foundKeyedLock = (Tile.keyedLockCol == col || Tile.keyedLockCol + 1 == col) && (Tile.keyedLockRow == row || Tile.keyedLockRow + 1 == row);

				if(foundKeyedLock)
				{
					return true;
				}
			}
		}

		return false;
	}
}
