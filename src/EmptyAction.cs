/// <summary>
/// Does nothing; byAction falls back to it for any unlisted action.
/// </summary>
public class EmptyAction : SpecialGemAction
{
	public override void run(Board board, BoardPosition sourcePosition, BoardPosition targetPosition, Direction direction, Upgrade[] upgrades)
	{
	}
}
