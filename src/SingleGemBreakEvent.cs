/*
 * Describes one gem break at a row and column, with its gem type, a break cause and other involved
 * gems. Each constructor fills a different subset of these, and when no gem array is given,
 * othersGems becomes an empty array rather than null.
 */
using UnityEngine;

/**
 * submitted when a single Gem is about to be destroyed. 
 **/
public class SingleGemBreakEvent : Event {

	public SingleGemBreakEvent(int row, int column, GemType type) {
		this.row = row;
		this.column = column;
		this.type = type;
		this.othersGems = new Gem[0];
		this.breakCause = GemBreakCause.NormalMatch;
	}

	public SingleGemBreakEvent(int row, int column, GemType type, GemBreakCause breakCause, Gem[] gems) {
		this.row = row;
		this.column = column;
		this.type = type;
		this.othersGems = gems;
		this.breakCause = breakCause;
	}

	/// <summary>
	/// Delegates to the five-argument constructor with an empty gem array.
	/// </summary>
	public SingleGemBreakEvent(int row, int column, GemType type, GemBreakCause breakCause) : this(row, column, type, breakCause, new Gem[0]) {
	}

	/// <summary>
	/// breakCause is not assigned here or in the next constructor, so it keeps the enum's default
	/// value; targetType is set only by the next constructor.
	/// </summary>
	public SingleGemBreakEvent(BoardPosition pos, GemType type) {
		this.row = pos.row;
		this.column = pos.column;
		this.type = type;
		this.othersGems = new Gem[0];
	}

	public SingleGemBreakEvent(BoardPosition pos, GemType type, GemType targetType) {
		this.row = pos.row;
		this.column = pos.column;
		this.type = type;
		this.targetType = targetType;
		this.othersGems = new Gem[0];
	}

	public int row { get ; private set; }
	public int column { get; private set; }
	public GemType type { get; private set; }
	public GemType targetType { get; private set; } // used in Filled Gray/Green Gems. Determines where the filling goes
	public Gem[] othersGems { get; private set; }
	public GemBreakCause breakCause { get; private set ; }
}
