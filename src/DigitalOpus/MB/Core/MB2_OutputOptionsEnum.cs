namespace DigitalOpus.MB.Core
{
    /// <summary>
    /// Output options 
    /// </summary>
    public enum MB2_OutputOptions
    {
        /// <summary>
        /// Adds the baked meshes to the scene under an MBBaked object
        /// </summary>
        bakeIntoSceneObject,
        /// <summary>
        /// Saves the baked meshes as new mesh assets, updating the existing
        /// objects in the scene
        /// </summary>
        bakeMeshAssetsInPlace,
        /// <summary>
        /// Used when Mesh Baker is used to build a prefab from
        /// an object in the scene
        /// </summary>
        bakeIntoPrefab
    };

}
/// <summary>
/// Declared outside the namespace above, so it lives in the global namespace even though it sits in
/// this file.
/// </summary>
public enum OLDMatchType
{

    Match3,
    Match4,
    Match5,
    MatchL,
    MatchT,
    MatchX,
    MatchKeyAndLock
}
