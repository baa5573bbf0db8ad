/*
 * Zooms the camera when this rotating mount is inspected and restores the view on release.
 * BeginInteract and EndInteract each stop any FOV animation still running and start LerpFOV toward
 * new targets: the spyglass FOV, vignette and lens distortion, or the player's normal FOV, the
 * stored vignette and zero distortion. Start must run first so that the vignette and lens
 * distortion overrides are cached from the post-process profile.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

public class Spyglass : RotatingInspectable
{
	public float spyglassFOV = 4.8f;
	public float fovSpeed;

	public Volume postProcessVolume;
	Vignette vignette;
	public float spyglassVignetteIntensity;
	/// <summary>
	/// Read once in Start so EndInteract can return the vignette to the profile's own value.
	/// </summary>
	float normalVignetteIntensity;

	LensDistortion lensDistortion;
	public float spyglassLensDistortionIntensity;

	System.Collections.IEnumerator fovCoroutine;

	private void Start()
	{
		if (postProcessVolume == null)
			postProcessVolume = FindObjectOfType<Volume>();

		postProcessVolume.profile.TryGet(out vignette);
		normalVignetteIntensity = vignette.intensity.value;

		postProcessVolume.profile.TryGet(out lensDistortion);
	}

	public override void BeginInteract(PlayerInteract playerInteract)
	{
		base.BeginInteract(playerInteract);

		if (fovCoroutine != null)
		{
			StopCoroutine(fovCoroutine);
		}

		// Distortion is switched on before it is animated. LerpFOV switches it off again only
		// after easing back to zero.
		lensDistortion.active = true;
		fovCoroutine = LerpFOV(playerInteract.playerLook, spyglassFOV, spyglassVignetteIntensity, spyglassLensDistortionIntensity);
		StartCoroutine(fovCoroutine);
	}

	public override void EndInteract(PlayerInteract playerInteract)
	{
		base.EndInteract(playerInteract);

		if (fovCoroutine != null)
		{
			StopCoroutine(fovCoroutine);
		}

		// The target is playerLook.fov, the player's normal field of view, not the camera's
		// current value.
		fovCoroutine = LerpFOV(playerInteract.playerLook, playerInteract.playerLook.fov, normalVignetteIntensity, 0f);
		StartCoroutine(fovCoroutine);
	}

	/// <summary>
	/// Collecting the spyglass eases its mount back to the default aim.
	/// </summary>
	public override void OnCollect()
	{
		ResetRotation();
	}

	System.Collections.IEnumerator LerpFOV(PlayerLook playerLook, float targetFOV, float targetVignette, float targetLensDistortion = 0f)
	{
		float initialFOV = playerLook.camera.fieldOfView;
		float initialVignetteIntensity = vignette.intensity.value;
		float initialLensDistortionIntensity = lensDistortion.intensity.value;
		float time = 0f;
		// Progress runs from 0 to 1 at fovSpeed per second, so a fovSpeed of 2 gives half a
		// second. The ease-in-out quintic curve starts and ends slowly.
		while (time < 1f)
		{
			float lerpAmount = EaseFunctions.EaseInOutQuintic(time);
			playerLook.camera.fieldOfView = Mathf.Lerp(initialFOV, targetFOV, lerpAmount);
			vignette.intensity.Interp(initialVignetteIntensity, targetVignette, lerpAmount);
			lensDistortion.intensity.Interp(initialLensDistortionIntensity, targetLensDistortion, lerpAmount);
			time += fovSpeed * Time.deltaTime;
			yield return null;
		}

		// The exact targets are written after the loop, because the last eased step usually stops
		// short of 1.
		playerLook.camera.fieldOfView = targetFOV;
		vignette.intensity.value = targetVignette;
		lensDistortion.intensity.value = targetLensDistortion;

		if (targetLensDistortion == 0)
		{
			lensDistortion.active = false;
		}

		// Clearing the handle tells the next begin or end call that nothing needs stopping.
		fovCoroutine = null;
	}
}
