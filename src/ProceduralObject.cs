/*
 * Describes one placeable object type: its prefab variants, the biomes it may spawn in, and the
 * size range ProceduralIslands scales it within.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ProceduralObject", menuName = "Procedural Object")]
public class ProceduralObject : ScriptableObject
{
    [Space(20f)]
    public GameObject[] variants;
    [Space(20f)]
    public int[] color1RendererIndices;
    public int[] color2RendererIndices;
    [Space(20f)]
    public Biome[] biomes;
    [Space(20f)]
    public float minSize = 1, maxSize = 1;

    [System.Serializable]
    public struct Biome
    {
        public Biomes.Biome biome;
    }
}
