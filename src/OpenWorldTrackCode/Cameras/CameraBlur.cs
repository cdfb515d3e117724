/*
 * Post-processes the camera image with two passes of one material, joined by a temporary texture.
 */
using UnityEngine;
using ModTool.Interface;

public class CameraBlur: ModBehaviour
{
    public Material postprocessMaterial;

    private void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        RenderTexture buffer = RenderTexture.GetTemporary(source.width, source.height);

        Graphics.Blit(source, buffer, postprocessMaterial, 0);
        Graphics.Blit(buffer, destination, postprocessMaterial, 1);

        // Hands the buffer back to Unity's pool after both passes.
        RenderTexture.ReleaseTemporary(buffer);
    }
}
