/*
 * Lists four lightmapping choices; preserve_current_lightmapping is value 0, so unset fields
 * select it.
 */
namespace DigitalOpus.MB.Core
{
    /// <summary>
    /// Lightmapping options
    /// </summary>
    public enum MB2_LightmapOptions
    {
        preserve_current_lightmapping,
        ignore_UV2,
        copy_UV2_unchanged,
        generate_new_UV2_layout
    }

}
