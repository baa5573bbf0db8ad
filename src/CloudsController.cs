/*
 * Drives the day cycle each frame. It advances the hour, feeds the hour and overcast to the
 * Massive Clouds AtmosPad, keeps the moon opposite the sun, and sets the moon's brightness from a
 * curve.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using Mewlist.MassiveClouds;

public class CloudsController : MonoBehaviour
{
	public AtmosPad pad;
	[Range(0, 24)]
	public float time;
	public float timeSpeed;
	[Range(0, 1)]
	public float overcast;
	[Space(10)]
	public Light moon;
	Transform moonTransform;
	public AnimationCurve moonIntensityCurve;
	public float moonIntensityMultiplier;
	public Light sun;
	Transform sunTransform;

	private void Awake()
	{
		moonTransform = moon.transform;
		sunTransform = sun.transform;
	}

	private void Update()
	{
		//Advances time
		time += timeSpeed * Time.deltaTime;
		// Wraps the hour around, so 24.3 becomes 0.3.
		if (time > 24f)
			time -= 24f;

		//Sets time in atmospad and overcast
		pad.SetHour(time);
		// An overcast of 0 gives a variation of 0.84, and an overcast of 1 gives 0.
		pad.SetVariation(.84f * (1f - overcast));

		moonTransform.forward = -sunTransform.forward;
		// The curve is sampled on the fraction of the day, so hour 6 reads the curve at 0.25.
		moon.intensity = moonIntensityCurve.Evaluate(Mathf.InverseLerp(0f, 24f, time)) * moonIntensityMultiplier;
	}
}
