/*
 * Scatters trees over a mesh a little at a time. Each physics step picks one random vertex. If
 * that vertex is unused and its colour is opaque black, the step spawns a randomly scaled tree at
 * the vertex's world position and repaints the vertex white. The component disables itself once
 * MaxTrees trees exist.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using ModTool.Interface;

public class TreePlacer : ModBehaviour
{
    [SerializeField] private List <GameObject> SpawnedTrees = new List <GameObject>();
    [SerializeField] private List <int> SpawnIndex = new List <int>();

    public MeshFilter BlockMesh;
    private Mesh InstantiatedMesh;
    public GameObject TreePrefab;

    //Control the max amount of trees that will be spawned
    public int MaxTrees = 60;

    private int CurrSpawnIndex;
    private Color[] VertColors;

    void Start()
    {
        // Reading mesh gives this filter its own mesh instance, so later colour writes leave the
        // shared asset untouched.
        InstantiatedMesh = BlockMesh.mesh;
        VertColors = new Color[InstantiatedMesh.vertices.Length];

        VertColors = InstantiatedMesh.colors;
    }

    void FixedUpdate()
    {
        if (SpawnedTrees.Count < MaxTrees)
        {
            Matrix4x4 LocToWorldMatr = this.transform.localToWorldMatrix;

            // The integer overload excludes the max, so every vertex index can be drawn; a used or
            // non-black vertex simply wastes this step.
            CurrSpawnIndex = UnityEngine.Random.Range(0, InstantiatedMesh.vertices.Length);
            if (!SpawnIndex.Contains(CurrSpawnIndex)) 
            {
                if (VertColors[CurrSpawnIndex] == new Color(0,0,0,1)) 
                {
                    float TreeScale = UnityEngine.Random.Range(0.8f, 3);
                    GameObject TempObject = null;
                    SpawnIndex.Add(CurrSpawnIndex);
                    SpawnedTrees.Add(TempObject = Instantiate(TreePrefab, InstantiatedMesh.vertices[CurrSpawnIndex], Quaternion.identity) as GameObject);
                    // Vertices are in local space, so the spawn position is replaced with the
                    // vertex transformed to world space.
                    TempObject.transform.position = LocToWorldMatr.MultiplyPoint3x4(InstantiatedMesh.vertices[CurrSpawnIndex]);
                    TempObject.transform.localScale = new Vector3(TreeScale, TreeScale, TreeScale);
                    VertColors[CurrSpawnIndex] = Color.white;
                }
            }
            InstantiatedMesh.colors = VertColors;
        }

        for (int i = 0;i<SpawnedTrees.Count;i++) 
        {
            SpawnedTrees[i].transform.SetParent(transform);
        }

        if (SpawnedTrees.Count >= MaxTrees)
        {
            this.transform.GetComponent<TreePlacer>().enabled = false;
        }
    }
}
