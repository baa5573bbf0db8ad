using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Mirror;

public class PlayerInteract : NetworkBehaviour
{
	#region Fields

	[HideInInspector] public PlayerMovement playerMovement;
	public PlayerLook playerLook;
	[HideInInspector] public Transform cameraTransform;
	[HideInInspector] public InputManager input;

	//the amount of units the player can reach
	public static float interactDistance = 10f;

	public static float crosshairSensitivity = 25f;
    public static float crosshairMoveSpeed = 20f;

	//layers included when raycasting
	public const int raycastLayerMask = ~((1 << 2) | (1 << 8));

	//object most recently found by raycast
	public ICollectable currentCollectable;
	public IInspectable currentInspectable;

	//raycast callbacks and requests
	Action<bool, RaycastHit> raycastHitCallback;
	Action<bool, Transform> raycastTransformCallback;
	bool raycastHitRequested, raycastTransformRequested;

	public Action onInspect;

	public RectTransform crosshair;
	bool customRaycastPosition;

	[HideInInspector] public bool lockCrosshairPosition;

	//player's velocity used to compensate for moving platforms (check explanation below)
	Vector3 previousPlayerPosition;
	Vector3 playerVelocity;

	public Material previewMaterialClear;
	public float previewColorLerpSpeed;
	[ColorUsage(true, true)] public Color previewColorClear;
	[ColorUsage(true, true)] public Color previewColorObstructed;
	[HideInInspector] public Color previewMaterialColor;

	public Transform rotationArrows;
	public Renderer horizontalArrow, verticalArrow;
	[HideInInspector] public bool rotating;
	public float arrowScaleSpeed;

	//the airshipPart the player is looking at
	AirshipPart focusedAirshipPart;

	public Material outlineMaskMaterial, outlineFillMaterial;

	//the interactable object info the player is looking at
	IInteractInfo currentInteractInfo;
	bool interactInfoActive;

	[Space(20f)]
	public RectTransform interactionTitleOutline;
	public RectOutline interactionInfoTitleOutline;
	public RectTransform interactionTitleBKG;
	public TextMeshProUGUI interactionTitleText;

	public RectTransform interactionDetailOutline;
	public RectOutline interactionInfoDetailOutline;
	public RectTransform interactionDetailBKG;
	public TextMeshProUGUI interactionTextLeft;
	public TextMeshProUGUI interactionTextRight;

	[Space(10f)]
	public float interactInfoSpeed;

	public float interactTitleWidth;
	public float interactDetailWidth;
	float interactOutlineThickness;
	float interactInfoHeight;

	public Vector3 interactionInfoOffset;
	public float interactionInfoRotateAmount;
	public AnimationCurve interactionInfoScaleCurve;

	[HideInInspector] public RespawnStation respawnStation;

	//number of active requests to lock interaction -- object interaction and collectable placement only allowed if == 0
	int _interactionLockRequests;
	public int InteractionLockRequests { get => _interactionLockRequests;
		set {
			_interactionLockRequests = value;

			if (_interactionLockRequests < 0) {
				_interactionLockRequests = 0;
			}
		}
	}

	#endregion

	void Awake()
	{
		playerMovement = GetComponent<PlayerMovement>();
		cameraTransform = playerLook.GetComponent<Transform>();
		input = GetComponent<InputManager>();

		interactOutlineThickness = interactionInfoTitleOutline.thickness;
		interactionInfoTitleOutline.thickness = 0f;
	}

	public void OnEnable()
	{
		if (isLocalPlayer)
		{
			input.PrimaryActionPressed += RequestRaycastForCollectables;

			input.PrimaryInteractPressed += RequestRaycastForInteractables;

			input.SecondaryActionPressed += LockCrosshair;
			input.SecondaryActionReleased += UnlockCrosshair;
		}
	}

	//the networking layer marks the local player only after Awake and OnEnable have run
	public override void OnStartLocalPlayer() => OnEnable();

	public void OnDisable()
	{
		if (isLocalPlayer)
		{
			input.PrimaryActionPressed -= RequestRaycastForCollectables;

			input.PrimaryInteractPressed -= RequestRaycastForInteractables;

			input.SecondaryActionPressed -= LockCrosshair;
			input.SecondaryActionReleased -= UnlockCrosshair;
		}
	}

	void LockCrosshair() => playerLook.RotationLockRequests++;

	void UnlockCrosshair() => playerLook.RotationLockRequests--;

	public Color SetPreviewColor(Color color)
	{
		previewMaterialColor = color;
		previewMaterialClear.SetColor("BaseColor", color);

		return color;
	}

	#region Update & FixedUpdate

	void Update()
	{
		//only do the following if local player
		if (isLocalPlayer)
		{
			//move crosshair
			SetCrosshair();

			//also move interactable object info if active when crosshair moves
			if (interactInfoActive)
			{
				Vector3 crosshairChangeOffset;

				//if the info boxes would go off right edge of screen, shift them to exactly the width of the boxes to the left
				crosshairChangeOffset = crosshair.localPosition + interactionInfoOffset;
				float interactInfoBoxWidth = interactionTitleBKG.rect.width + 110f;

				if (Screen.width - (crosshairChangeOffset.x + Screen.width / 2f) < interactInfoBoxWidth)
				{
					crosshairChangeOffset -= new Vector3(interactInfoBoxWidth, 0f);
				}

				//do the same for vertical edges (with height of boxes instead)
				float interactInfoBoxHeight = interactionTitleBKG.rect.height + 75f;

				if (Screen.height - (crosshairChangeOffset.y + Screen.height / 2f) < interactInfoBoxHeight)
				{
					crosshairChangeOffset -= new Vector3(0f, interactInfoBoxHeight);
				}
				else if (crosshairChangeOffset.y + Screen.height / 2f < interactInfoBoxHeight)
				{
					crosshairChangeOffset += new Vector3(0f, interactInfoBoxHeight);
				}

				interactionTitleBKG.localPosition = crosshairChangeOffset;
				interactionTitleBKG.localEulerAngles = new Vector3(5f - crosshair.localPosition.y / 1080f * interactionInfoRotateAmount,
                                                            6f + crosshair.localPosition.x / 1920f * interactionInfoRotateAmount,
                                                            0f);
				interactionTitleBKG.localScale = Vector3.one * interactionInfoScaleCurve.Evaluate(Mathf.InverseLerp(playerLook.maxDistance, playerLook.minDistance, playerLook.distance));

				//same formula but for interaction detail box

				//no need to reset crosshair change offset since it's already been modified with title bkg height
				crosshairChangeOffset.y -= interactionInfoOffset.y * 2;

				interactionDetailBKG.localPosition = crosshairChangeOffset;
				interactionDetailBKG.localRotation = interactionTitleBKG.localRotation;
				interactionDetailBKG.localScale = interactionTitleBKG.localScale;
			}

			if (rotating)
			{
				rotationArrows.localScale = Vector3.one * Mathf.Lerp(rotationArrows.localScale.x, 1f, arrowScaleSpeed * Time.deltaTime);
			}
			else if (rotationArrows.localScale.x > 0f)
			{
				if (rotationArrows.localScale.x < 0.02f)
				{
					rotationArrows.localScale = Vector3.zero;
					rotationArrows.gameObject.SetActive(false);
				}

				rotationArrows.localScale = Vector3.one * Mathf.Lerp(rotationArrows.localScale.x, 0f, arrowScaleSpeed * Time.deltaTime);
			}
		}
	}

	//move the crosshair or return it back to center
	void SetCrosshair()
	{
		if (input.SecondaryAction && InteractionLockRequests == 0)
		{
			if (!lockCrosshairPosition)
			{
				Vector2 crosshairPos = crosshair.localPosition + (Vector3)input.MouseDelta * playerLook.lookSensitivity * crosshairSensitivity;

				//clamp left/right
				if (crosshairPos.x < Screen.width * -0.5f)
				{
					crosshairPos.x = Screen.width * -0.5f;
				}
				else if (crosshairPos.x > Screen.width * 0.5f)
				{
					crosshairPos.x = Screen.width * 0.5f;
				}

				//clamp up/down
				if (crosshairPos.y < Screen.height * -0.5f)
				{
					crosshairPos.y = Screen.height * -0.5f;
				}
				else if (crosshairPos.y > Screen.height * 0.5f)
				{
					crosshairPos.y = Screen.height * 0.5f;
				}

				crosshair.localPosition = crosshairPos;

				customRaycastPosition = true;
			}
		}
		else
		{
			if (crosshair.localPosition != Vector3.zero)
			{
				if (crosshair.localPosition.magnitude > 0.1f)
				{
					crosshair.localPosition = Vector2.Lerp(crosshair.localPosition, Vector2.zero, crosshairMoveSpeed * Time.deltaTime);
					customRaycastPosition = true;
				}
				else
				{
					crosshair.localPosition = Vector2.zero;
					customRaycastPosition = false;
				}
			}
			else
			{
				customRaycastPosition = false;
			}
		}
	}

	#endregion

	//first action is to collect/place a collectable
	void RequestRaycastForCollectables()
	{
		//if currently holding a collectable
		if (currentCollectable != null)
		{
			//if interactions are locked (like when a UI element is open), do nothing
			if (InteractionLockRequests > 0)
			{
				return;
			}

			if (currentCollectable.Place())
			{
				currentInteractInfo = null;
				currentCollectable = null;
			}
		}
		else
		{
			RequestRaycast(RaycastForCollectables);
		}
	}

	void RaycastForCollectables(bool hit, Transform hitTransform)
	{
		//if hit something and it has the ICollectable interface, it's a collectable
		if (hit && hitTransform.TryGetComponent(out ICollectable collectable))
		{
			currentCollectable = collectable;
			currentCollectable.Collect(this.transform, this);

			//if collectable is also interactable, show info on interactable while aiming with collectable
			if (collectable is IInteractInfo interactInfo)
			{
				interactInfoActive = true;

				interactionTitleBKG.gameObject.SetActive(true);
				interactionDetailBKG.gameObject.SetActive(true);

				interactionTextLeft.text = interactInfo.GetTextLeft();
				interactionTextRight.text = interactInfo.GetTextRight();

				//text box height increases slightly for every additional line
				interactInfoHeight = 90 + (interactInfo.GetTextLines() - 1) * 65;
			}
		}
	}

	//second action is to interact with an object
	void RequestRaycastForInteractables()
	{
		if (currentInspectable != null)
		{
			//if interactions are locked (like when a UI element is open), do nothing
			if (InteractionLockRequests > 1)
			{
                return;
			}

			currentInspectable.EndInteract(this);
			currentInspectable = null;

			return;
		}

		RequestRaycast(RaycastForInteractables);
	}

	void RaycastForInteractables(bool hit, Transform hitTransform)
	{
		if (hit)
		{
			//inspects are prioritized over interacts
			if (hitTransform.TryGetComponent(out IInspectable inspectable))
			{
				currentInspectable = inspectable;
				onInspect?.Invoke();
				
				currentInspectable.BeginInteract(this);
			}
			else if (hitTransform.TryGetComponent(out IInteractable interactable))
			{
				interactable.Interact(this);
			}
		}
	}

	public void RequestRaycast(Action<bool, Transform> callback)
	{
		if (InteractionLockRequests > 0)
		{
			callback(false, null);
			return;
		}
		raycastTransformCallback = callback;
		raycastTransformRequested = true;
	}

	public void RequestRaycast(Action<bool, RaycastHit> callback)
	{
		if (InteractionLockRequests > 0)
		{
			callback(false, new RaycastHit());
			return;
		}
		raycastHitCallback = callback;
		raycastHitRequested = true;
	}

	void FixedUpdate()
	{
		if (isLocalPlayer)
		{
			//when the player is standing on the ground, there is slight coming from player moving in a FixedUpdate
			//this affects the accuracy of raycasting as we are checking over two different frames due to input updating per frame while moving updating per FixedUpdate
			//so, we can take the change in player position over the last FixedUpdate and use that to offset the raycast position

			playerVelocity = playerMovement.transform.localPosition - previousPlayerPosition;
			previousPlayerPosition = playerMovement.transform.localPosition;

			if (raycastTransformRequested)
			{
				raycastTransformRequested = false;
				raycastTransformCallback(RaycastFromCamera(out Transform hitTransform), hitTransform);
			}

			if (raycastHitRequested)
			{
				raycastHitRequested = false;
				raycastHitCallback(RaycastFromCamera(out RaycastHit hit), hit);
			}

			//simple raycast from center outward for various information caching, if anything
			ContinuousRaycast();
		}
	}

	void ContinuousRaycast()
	{
		RaycastFromCamera(out Transform hitTransform);

		//for collectable's placement preview
		if (hitTransform && hitTransform.TryGetComponent(out AirshipPart airshipPart))
		{
			//instantiate will return the exact same object as already instantiated thusly we can compare memory with no problem

			//if different part is selected
			if (airshipPart != focusedAirshipPart)
			{
				//first remove outline from previously focused part
				if (focusedAirshipPart)
				{
					for (int i = 0; i < focusedAirshipPart.renderers.Length; i++)
					{
						List<Material> materials = focusedAirshipPart.renderers[i].sharedMaterials.ToList();
						materials.RemoveAt(materials.Count - 1); //remove outline fill material
						materials.RemoveAt(materials.Count - 1); //remove outline mask material

						focusedAirshipPart.renderers[i].sharedMaterials = materials.ToArray();
					}
				}
				
				//set the new part as the focused part
				focusedAirshipPart = airshipPart;

				//add new outline
				for (int i = 0; i < focusedAirshipPart.renderers.Length; i++)
				{
					List<Material> materials = focusedAirshipPart.renderers[i].sharedMaterials.ToList();
					materials.Add(outlineMaskMaterial); //add outline mask material
					materials.Add(outlineFillMaterial); //add outline fill material

					focusedAirshipPart.renderers[i].sharedMaterials = materials.ToArray();
				}
			}
		}
		else if (focusedAirshipPart) //if nothing previously focused, focusedAirshipPart remains the same
		{
			//remove outline
			for (int i = 0; i < focusedAirshipPart.renderers.Length; i++)
			{
				List<Material> materials = focusedAirshipPart.renderers[i].sharedMaterials.ToList();
				materials.RemoveAt(materials.Count - 1); //remove outline fill material
				materials.RemoveAt(materials.Count - 1); //remove outline mask material

				focusedAirshipPart.renderers[i].sharedMaterials = materials.ToArray();
			}

			focusedAirshipPart = null;
		}

		//ray cast for info for interactables
		IInteractInfo infoInteractable = null;

		if (hitTransform && currentCollectable == null && currentInspectable == null && hitTransform.TryGetComponent(out infoInteractable))
		{
			//if object is different, show new text
			if (infoInteractable != currentInteractInfo)
			{
				interactInfoActive = true;

				interactionTitleBKG.gameObject.SetActive(true);
				interactionDetailBKG.gameObject.SetActive(true);

				currentInteractInfo = infoInteractable;
				interactionTitleText.text = currentInteractInfo.GetTitleText();
				interactionTextLeft.text = currentInteractInfo.GetTextLeft();
				interactionTextRight.text = currentInteractInfo.GetTextRight();

				//text box height increases slightly for every additional line
				interactInfoHeight = 90 + (currentInteractInfo.GetTextLines() - 1) * 65;
			}
			//if object same, update animations
			else
			{
				//have box and text animate in from right (values should never be 0)
				interactionTitleOutline.sizeDelta = Vector2.Lerp(interactionTitleOutline.sizeDelta, new Vector2(interactTitleWidth, 90f), interactInfoSpeed * Time.deltaTime);
				interactionTitleBKG.sizeDelta = interactionTitleOutline.sizeDelta;
				interactionInfoTitleOutline.thickness = Mathf.Lerp(interactionInfoTitleOutline.thickness, interactOutlineThickness, interactInfoSpeed * Time.deltaTime);

				//do same again (height is dynamically calculated as displayed above)
				interactionDetailOutline.sizeDelta = Vector2.Lerp(interactionDetailOutline.sizeDelta, new Vector2(interactDetailWidth, interactInfoHeight), interactInfoSpeed * Time.deltaTime);
				interactionDetailBKG.sizeDelta = interactionDetailOutline.sizeDelta;
				interactionInfoDetailOutline.thickness = interactionInfoTitleOutline.thickness;
			}
		}
		//otherwise, hide and do animations for animating out
		else
		{
			//generally, want continuous raycast to follow player with the exception of collectable
			//because, it gives the illusion that the collectable is always being held

			//if no longer looking at interactable and interact info is currently shown, and not holding collectable -- animate box & text out
			if (currentCollectable == null && interactInfoActive && infoInteractable == null)
			{
				//shrink box until it reaches 0 width/height
				currentInteractInfo = null;

				interactionTitleOutline.sizeDelta = new Vector2(Mathf.Lerp(interactionTitleOutline.rect.width, -1f, interactInfoSpeed * Time.deltaTime), interactionTitleOutline.rect.height);
				interactionTitleBKG.sizeDelta = interactionTitleOutline.sizeDelta;
                interactionInfoTitleOutline.thickness = Mathf.Lerp(interactionInfoTitleOutline.thickness, 1f, interactInfoSpeed * Time.deltaTime);

				//same again
				interactionDetailOutline.sizeDelta = new Vector2(Mathf.Lerp(interactionDetailOutline.rect.width, -1f, interactInfoSpeed * Time.deltaTime), interactionDetailOutline.rect.height);
				interactionDetailBKG.sizeDelta = interactionDetailOutline.sizeDelta;
                interactionInfoDetailOutline.thickness = interactionInfoTitleOutline.thickness;

				//if both sizes are less than 0, can deactivate since no longer visible
				if (interactionTitleOutline.sizeDelta.x < 0f && interactionDetailOutline.sizeDelta.x < 0f)
				{
					interactInfoActive = false;
					interactionTitleBKG.gameObject.SetActive(false);
					interactionDetailBKG.gameObject.SetActive(false);
				}
			}
			//in the case where player is holding collectable, set title outline size and text size to 0 but still show info
			else if (interactInfoActive && currentCollectable != null)
			{
				interactionTitleOutline.sizeDelta = new Vector2(Mathf.Lerp(interactionTitleOutline.rect.width, -1f, interactInfoSpeed * Time.deltaTime), interactionTitleOutline.rect.height);
				interactionTitleBKG.sizeDelta = interactionTitleOutline.sizeDelta;
                interactionInfoTitleOutline.thickness = Mathf.Lerp(interactionInfoTitleOutline.thickness, 0f, interactInfoSpeed * Time.deltaTime);

				//but still show/update detail outline
				interactionDetailOutline.sizeDelta = Vector2.Lerp(interactionDetailOutline.sizeDelta, new Vector2(interactDetailWidth, interactInfoHeight), interactInfoSpeed * Time.deltaTime);
				interactionDetailBKG.sizeDelta = interactionDetailOutline.sizeDelta;
                interactionInfoDetailOutline.thickness = Mathf.Lerp(interactionInfoDetailOutline.thickness, interactOutlineThickness, interactInfoSpeed * Time.deltaTime);
			}
		}
	}

	#region Helpers

	//raycast out from the player towards where the player is aiming
	public bool RaycastFromCamera(out Transform hitTransform)
	{
		//to prevent hitting objects between the camera and player, raycast distance is final check distance + distance from camera to player
		if (Physics.Raycast(CrosshairRay(), out RaycastHit raycastHit, interactDistance + Vector3.Distance(playerMovement.transform.position, cameraTransform.position), raycastLayerMask))
		{
			//return which object the raycast collided with
			hitTransform = raycastHit.collider.transform;
			return true;
		}

		//otherwise return null since nothing was hit
		hitTransform = null;
		return false;
	}

	//same as last one but with hit data
	public bool RaycastFromCamera(out RaycastHit hit)
	{
		return Physics.Raycast(CrosshairRay(), out hit, interactDistance + Vector3.Distance(playerMovement.transform.position, cameraTransform.position), raycastLayerMask);
	}

	//helper to get the ray from the camera to the crosshair position in world space
	Ray CrosshairRay()
	{
		Ray ray;

		if (customRaycastPosition)
		{
			ray = playerLook.camera.ScreenPointToRay(crosshair.position);
			ray.origin += playerVelocity;
		}
		else
		{
			ray = new Ray(cameraTransform.position + playerVelocity, cameraTransform.forward);
		}

		return ray;
	}

	#endregion
}
