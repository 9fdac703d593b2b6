using UnityEngine;

/// <summary>
/// Extension methods for canvases.
/// </summary>
public static class CanvasExtensions
{
    /// <summary>
    /// The camera that renders the canvas.
    /// </summary>
    public static Camera GetWorldCamera(this Canvas canvas)
    {
        return canvas.worldCamera;
    }
}
