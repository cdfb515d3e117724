/*
 * Turns the image in RenderTextureHeight into the shape of LevelTerrain. UpdateHeightMap copies
 * the render texture to the CPU, cubes each colour and mirrors it left to right. It then samples
 * that image at every heightmap point, cubes its grayscale again, writes the result as the height
 * and shows the processed image in testImage. Start places the terrain so the resulting heights
 * reach up to y = 0.
 */
using UnityEngine;
using ModTool.Interface;
using UnityEngine.UI;

public class TerrainMorphing : ModBehaviour
{
    public Camera DepthCamera;
    public Terrain LevelTerrain;
    public RenderTexture RenderTextureHeight;
    public RawImage testImage;
    public Texture2D HeightMapResult;
    private Texture2D FinalResults;

    private void Start()
    {
        // With the size set in UpdateHeightMap (5000 wide, 750 high), this offset centres the
        // terrain on the origin horizontally and puts its top at y = 0.
        LevelTerrain.transform.position = new Vector3(-2500, -750, -2500);
    }
    public void UpdateHeightMap()
    {
        // ReadPixels copies from whichever render texture is active, so the source is made active
        // first and reset afterwards.
        RenderTexture.active = RenderTextureHeight;
        HeightMapResult = new Texture2D(RenderTextureHeight.width, RenderTextureHeight.height, TextureFormat.RGB24, false);
        HeightMapResult.ReadPixels(new Rect(0, 0, RenderTextureHeight.width, RenderTextureHeight.height), 0, 0);
        RenderTexture.active = null;

        FinalResults = new Texture2D(HeightMapResult.width, HeightMapResult.height);

        int width = HeightMapResult.width;
        int height = HeightMapResult.height;
        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++)
            {
                Color pixel = HeightMapResult.GetPixel(x, y);
                pixel = pixel * pixel * pixel;
                // Writing to width - x - 1 mirrors the image horizontally.
                FinalResults.SetPixel(width - x - 1, y, pixel);
            }
        }
        FinalResults.Apply();

        TerrainData data = LevelTerrain.terrainData;
        int heightmapWidth = data.heightmapResolution;
        int heightmapHeight = data.heightmapResolution;
        float[,] heightMap = data.GetHeights(0, 0, heightmapWidth, heightmapHeight);

        for (int y = 0; y < heightmapHeight; y++)
        {
            for (int x = 0; x < heightmapWidth; x++)
            {
                // Maps heightmap points onto texture pixels: with resolution 513 and a 256-pixel
                // texture, x = 256 gives 127.75, which is truncated to pixel 127.
                float xProgress = 1f / heightmapWidth * x * RenderTextureHeight.width;
                float yProgress = 1f / heightmapHeight * y * RenderTextureHeight.height;
                Color pixel = FinalResults.GetPixel((int)xProgress, (int)yProgress);
                float greyScale = pixel.grayscale;
                // Cubing again after the per-channel cube pushes mid tones down further: grayscale
                // 0.5 becomes 0.125, while 0 and 1 stay the same.
                float heightCube = greyScale * greyScale * greyScale;
                int heightMult = 1;

                heightMap[x, y] = heightCube * heightMult;
            }
        }
        data.SetHeights(0, 0, heightMap);
        // The height extent is the terrain's depth below zero, which is 750 after Start.
        data.size = new Vector3(5000, LevelTerrain.transform.position.y * -1, 5000);
        RenderTexture.active = null;
        testImage.texture = FinalResults;
    }
}
