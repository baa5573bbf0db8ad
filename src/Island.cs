/*
 * One island's generation settings, its generated top and bottom mesh data, their two GameObjects
 * and its biome. Load and Unload do nothing more than activate or deactivate both GameObjects, so
 * both must be assigned before either is called. Settings is a serializable bundle the generator
 * reads: seed, size, noise scale, the top and bottom heights, octave count, persistence and colour
 * gradient.
 */
using UnityEngine;

public class Island : IChunkObject
{
    [System.Serializable]
    public class Settings
    {
        public int seed;
        public int size;
        public float noiseScale;
        public float topHeight;
        public float bottomHeight;
        public int octaves;
        public float persistence;
        public Gradient gradient;

        public Settings(int seed, int size, float noiseScale, float topHeight, float bottomHeight, int octaves, float persistence, Gradient gradient)
        {
            this.seed = seed;
            this.size = size;
            this.noiseScale = noiseScale;
            this.topHeight = topHeight;
            this.bottomHeight = bottomHeight;
            this.octaves = octaves;
            this.persistence = persistence;
            this.gradient = gradient;
        }
    }

    public Settings settings;
    public MeshData topMeshData;
    public MeshData bottomMeshData;
    public GameObject topGameObject;
    public GameObject bottomGameObject;
    public Biomes.Biome biome;

    public Island(Settings settings)
    {
        this.settings = settings;
    }

    public void SetActive(bool active)
    {
        topGameObject.SetActive(active);
        bottomGameObject.SetActive(active);
    }

    public void Load()
    {
        SetActive(true);
    }

    public void Unload()
    {
        SetActive(false);
    }
}
