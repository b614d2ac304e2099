namespace DigitalOpus.MB.Core
{
    /// <summary>
    /// Defines algorithm uesd to pack atlases.
    /// </summary>
    public enum MB2_PackingAlgorithmEnum
    {
        /// <summary>
        /// Unity Texture2D.PackTextures function. Fast builds, but some limitations.
        /// </summary>
        UnitysPackTextures,
        /// <summary>
        /// MeshBaker's texture packer.
        /// </summary>
        MeshBakerTexturePacker,
        /// <summary>
        /// MeshBaker's texture packer with fewer options.
        /// </summary>
        MeshBakerTexturePacker_Fast
    }

}
