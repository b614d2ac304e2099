/// <summary>
/// Four LOD operations; toAdd, not none, is value 0 and default.
/// </summary>
public enum MB2_LODOperation
{
    toAdd,
    update,
    delete,
    none
}
