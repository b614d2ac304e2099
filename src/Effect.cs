/// <summary>
/// A plain C# effect (not a component), made and started by VFXSystem.createEffect1.
/// </summary>
public abstract class Effect
{
    public abstract void initialize();
    public abstract void update();
}
