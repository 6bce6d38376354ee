/*
 * Adds a Renderer extension that reports whether the renderer's world-space bounding box
 * intersects the camera's view frustum.
 */
using System;
using UnityEngine;

public static class RendererExtensions
{

    public static Boolean IsVisibleFrom(this Renderer renderer, Camera camera)
    {
        var planes = GeometryUtility.CalculateFrustumPlanes(camera);
        return GeometryUtility.TestPlanesAABB(planes, renderer.bounds);
    }

}
