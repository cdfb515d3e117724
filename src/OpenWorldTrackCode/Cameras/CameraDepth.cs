/*
 * Draws each rendered camera image into its target through the assigned material.
 */
using UnityEngine;
using ModTool.Interface;

public class CameraDepth: ModBehaviour
{
    public Material postprocessMaterial;

    private void Start()
    {

    }
    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        Graphics.Blit(source, destination, postprocessMaterial);
    }
}
