/*
 * Sorts a colour into a biome by the hue of its HSV form, from 0 to 1, using three ascending
 * thresholds. For example, red (0) gives Desert, green (about 0.333) gives Lush, blue (about
 * 0.667) gives Cold, and magenta (about 0.833) gives Exotic. Anomoly is never returned here.
 */
using UnityEngine;

public static class Biomes
{
	public enum Biome { Desert, Lush, Cold, Exotic, Anomoly }

	private static readonly float thresholdDesert = .167f;
	private static readonly float thresholdLush = .475f;
	private static readonly float thresholdCold = .695f;

	public static Biome GetBiome(Color color)
	{
		Color.RGBToHSV(color, out float h, out _, out _);
		if (h < thresholdDesert)
			return Biome.Desert;
		else if(h < thresholdLush)
			return Biome.Lush;
		else if(h < thresholdCold)
			return Biome.Cold;
		return Biome.Exotic;
	}

	public static Biome GetBiome(Gradient gradient)
	{
		// The middle colour key is used, so a gradient with three or four keys is read at index 1
		// or 2.
		Color color = gradient.colorKeys[gradient.colorKeys.Length / 2].color;
		Color.RGBToHSV(color, out float h, out _, out _);
		if (h < thresholdDesert)
			return Biome.Desert;
		else if(h < thresholdLush)
			return Biome.Lush;
		else if(h < thresholdCold)
			return Biome.Cold;
		return Biome.Exotic;
	}

	/// <summary>
	/// Takes a hue that is already on the 0 to 1 scale and applies the same thresholds without any
	/// colour conversion.
	/// </summary>
	public static Biome GetBiome(float hue)
	{
		if (hue < thresholdDesert)
			return Biome.Desert;
		else if (hue < thresholdLush)
			return Biome.Lush;
		else if (hue < thresholdCold)
			return Biome.Cold;
		return Biome.Exotic;
	}
}
