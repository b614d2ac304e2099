/// <summary>
/// Contract for any type that exposes one parameterless Clear method.
/// </summary>
public interface IClearable {
	void Clear();
}
