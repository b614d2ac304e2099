namespace DigitalOpus.MB.Core
{
    /// <summary>
    /// Determines how Mesh Baker checks for problems with your baked content and how it attempts to correct them.
    /// </summary>
    public enum MB2_ValidationLevel
    {
        /// <summary>
        /// no validation
        /// </summary>
        none,
        /// <summary>
        /// quick validation
        /// </summary>
        quick,
        /// <summary>
        /// Robust Validation
        /// </summary>
        robust
    }

}
