/// <summary>
/// Rules for each tile state. Only Normal and Damaged allow swaps, and those two plus the three
/// cage levels can hold a gem. Cages, Empty and KeyedLock let gems pass through, while only the
/// cages stop gems falling and block matches. DemotesTo steps a state down one level, Caged3 to
/// Caged2 to Caged to Normal to Damaged, and returns any other state unchanged. NeedsClear is
/// therefore true for Normal and the three cage levels, and isKeyedLock tests for KeyedLock alone.
/// </summary>
public static class TileExtensions
{
	public static bool allowsSwap(this TileState state)
	{
		switch( state )
		{
		case TileState.Normal :
		case TileState.Damaged :
			return true;
		default :
			return false;
		}
	}
	
	public static bool canHoldGem(this TileState state)
	{
		switch( state )
		{
		case TileState.Normal :
		case TileState.Damaged :
		case TileState.Caged :
		case TileState.Caged2 :
		case TileState.Caged3 :
			return true;
		default :
			return false;
		}
	}
	
	public static bool gemCanPassThrough(this TileState state)
	{
		switch( state )
		{
		case TileState.Caged :
		case TileState.Caged2 :
		case TileState.Caged3 :
		case TileState.Empty :
		case TileState.KeyedLock :
			return true;
		default :
			return false;
		}
	}

	public static bool canGemFall(this TileState state)
	{
		switch( state )
		{
		case TileState.Caged :
		case TileState.Caged2 :
		case TileState.Caged3 :
			return false;
		default :
			return true;
		}
	}

    public static bool BlockMatch(this TileState state)
    {
        switch( state )
        {
            case TileState.Caged :
            case TileState.Caged2 :
            case TileState.Caged3 :
                return true;
            default :
                return false;
        }
    }

    public static TileState DemotesTo(this TileState state) {
        switch( state )
        {
            case TileState.Caged :
                return TileState.Normal;			
            case TileState.Caged2 :
                return TileState.Caged;		
            case TileState.Caged3 :
                return TileState.Caged2;		
            case TileState.Normal :
                return TileState.Damaged;
            default :
                return state;
        }
    }

    public static bool NeedsClear(this TileState state) {
        if(state != state.DemotesTo()) return true;
        return false;
    }

    public static bool isKeyedLock(this TileState state)
    {
        return state == TileState.KeyedLock;
    }

}
