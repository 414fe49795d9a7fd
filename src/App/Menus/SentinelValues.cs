namespace App.Menus {
    /// <summary>
    /// Both fields are mutable statics, not constants, so code in this assembly may reassign them.
    /// </summary>
    internal static class SentinelValues {
        
        internal static int UnsetMarker = -999;
        
        internal static int ZeroValue = 0;
    }
}
