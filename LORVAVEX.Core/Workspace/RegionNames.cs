namespace LORVAVEX.Core.Workspace
{
    /// <summary>
    /// Prism region names. Prism is rather adventure-prone and has no means to select
    /// the appropriate one at compile-time.
    /// </summary>
    public static class RegionNames
    {
        /// <summary>
        /// Must match the region name used in the shell markup; a mismatch fails only at run time.
        /// </summary>
        public const string WorkspaceRegion = "WorkspaceRegion";
    }
}
