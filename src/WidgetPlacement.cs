/*
 * Runs a ghost-object placement tool. Each frame a ray from the editor camera's forward direction
 * positions the ghost. In road mode it snaps to the ground collider on a TileSize grid. In object
 * mode it sits on whatever the ray hits, raised so its renderer bottom rests on the hit, and
 * turned to face the camera. Player buttons place the ghost, rotate it in 90 degree steps, or
 * cycle prefabs by destroying the ghost so the next frame rebuilds it. Enabling with an object
 * selected hides that object for re-placement; placing replaces it, while cancelling shows it
 * again.
 */
using UnityEngine;
using Rewired;

public class WidgetPlacement : Widget
{
	#region Enums
	
	public enum LevelEditMode
	{
		Roads,
		Objects
	}
	#endregion
	
	#region Serialized Fields
	
	[SerializeField]
	private Collider groundCollider;
	[SerializeField]
	private Camera editorCamera;
	#endregion
	#region Private Fields
	
	private GameObject[] currentPrefabList;
	private GameObject currentObject;
	/// <summary>
	/// Distance from the ghost's pivot down to its lowest renderer bound, added in object mode so
	/// the model rests on the surface.
	/// </summary>
	private float currentObjectYOffset;
	private float currentObjectRotation;
	private int currentPrefabIndex;
	
	/// <summary>
	/// Selected object being re-placed; it is destroyed by PlaceObject or reactivated by
	/// CancelPlacement.
	/// </summary>
	private GameObject existingObject;
	[SerializeField]
	private int TileSize = Chunk.TileSize;
	#endregion
	#region Properties
	
	public LevelEditMode CurrentMode { get; set; }
	#endregion
	#region Public Methods
	
	public override bool CanBeActivated()
	{
		return Singleton<LevelEditor>.Instance.SelectedObject != null;
	}
	#endregion
	#region Private Methods
	
	/// <summary>
	/// Takes over the selection: its prefab list and index seed the ghost, and grid-snapped objects
	/// open in road mode.
	/// </summary>
	private void OnEnable()
	{
		if (Singleton<LevelEditor>.Instance.SelectedObject != null)
		{
			existingObject = Singleton<LevelEditor>.Instance.SelectedObject;
			EditorObject editorObject = existingObject.GetComponent<EditorObject>();
			currentPrefabIndex = editorObject.PrefabListIndex;
			currentPrefabList = editorObject.ParentPrefabList;
			
			if (editorObject.SnapToGrid)
			{
				CurrentMode = LevelEditMode.Roads;
			}
			else
			{
				CurrentMode = LevelEditMode.Objects;
			}
			
			existingObject.SetActive(false);
			Singleton<LevelEditor>.Instance.SelectedObject = null;
		}
	}

	private void OnDisable()
	{
		CancelPlacement();
	}

	private void Update()
	{
		// Get camera look position on ground
		Ray ray = new Ray(editorCamera.transform.position, editorCamera.transform.forward);
		RaycastHit groundHit;
		groundCollider.Raycast(ray, out groundHit, float.PositiveInfinity);
		
		RaycastHit sceneHit;
		Physics.Raycast(ray, out sceneHit, float.PositiveInfinity);
		
		#region Road Placement
		
		if (CurrentMode == LevelEditMode.Roads)
		{
			// Create prefab
			currentPrefabList = Singleton<PrefabStore>.Instance.RoadPrefabs;
			
			// Indices wrap around: -1 after PreviousObject becomes the last prefab, and one past
			// the end becomes 0.
			if (currentPrefabIndex < 0)
			{
				currentPrefabIndex = Singleton<PrefabStore>.Instance.RoadPrefabs.Length - 1;
			}
			else if (currentPrefabIndex >= Singleton<PrefabStore>.Instance.RoadPrefabs.Length)
			{
				currentPrefabIndex = 0;
			}
			
			// Start of placement
			if (currentObject == null)
			{
				StartPlacement(currentPrefabList[currentPrefabIndex]);
				currentObjectRotation = 0.0F;
			}
			
			Vector3 targetPosition = groundHit.point;
			// With TileSize 10, x = 14 rounds to 10 and x = 16 to 20.
			targetPosition.x = Mathf.RoundToInt(targetPosition.x / TileSize) * TileSize;
			targetPosition.z = Mathf.RoundToInt(targetPosition.z / TileSize) * TileSize;
			currentObject.transform.position = targetPosition;
			currentObject.transform.localEulerAngles = new Vector3(0.0F, currentObjectRotation, 0.0F);
		}
		
		#endregion
		
		#region Object Placement
		
		else if (CurrentMode == LevelEditMode.Objects)
		{
			// Create prefab
			currentPrefabList = Singleton<PrefabStore>.Instance.Prefabs;
			
			if (currentPrefabIndex < 0)
			{
				currentPrefabIndex = Singleton<PrefabStore>.Instance.Prefabs.Length - 1;
			}
			else if (currentPrefabIndex >= Singleton<PrefabStore>.Instance.Prefabs.Length)
			{
				currentPrefabIndex = 0;
			}
			
			// Horizontal vector from the hit toward the camera, so LookRotation turns the ghost to
			// face the viewer before the 90 degree steps are added.
			Vector3 viewDirection = editorCamera.transform.position - sceneHit.point;
			viewDirection.y = 0.0F;
			
			// Start of placement
			if (currentObject == null)
			{
				StartPlacement(currentPrefabList[currentPrefabIndex]);
			}
			
			// Fix up position and rotation
			Vector3 targetPosition = sceneHit.point;
			Quaternion targetQRotation = Quaternion.LookRotation(viewDirection, Vector3.up);
			float targetRotation = targetQRotation.eulerAngles.y + currentObjectRotation;
			
			Vector3 rot = currentObject.transform.localRotation.eulerAngles;
			currentObject.transform.position = targetPosition + (Vector3.up * currentObjectYOffset);
			currentObject.transform.localEulerAngles = new Vector3(rot.x, targetRotation, rot.z);
		}
		
		#endregion
		
		// Every player's input is read, so any of them can drive the tool.
		for (int i = 0; i < Singleton<Players>.Instance.PlayerList.Length; ++i)
		{
			Rewired.Player player = Singleton<Players>.Instance.PlayerList[i].PlayerInput;
			
			// A ghost placed or dropped earlier this frame is rebuilt on the next.
			if (player.GetButtonDown("PlaceObject") && currentObject != null)
			{
				PlaceObject();
			}
			
			if (player.GetButtonDown("RotateObject90"))
			{
				currentObjectRotation += 90.0F;
			}
			
			if (player.GetButtonDown("PreviousObject") && currentObject != null)
			{
				currentPrefabIndex--;
				
				Destroy(currentObject);
				currentObject = null;
			}
			
			if (player.GetButtonDown("NextObject") && currentObject != null)
			{
				currentPrefabIndex++;
				
				Destroy(currentObject);
				currentObject = null;
			}
		}
	}
	
	/// <summary>
	/// Spawns the real object with the ghost's transform. Destroying existingObject first leaves
	/// CancelPlacement nothing to reactivate.
	/// </summary>
	private void PlaceObject()
	{
		// Delete existing object
		if (existingObject != null)
		{
			Destroy(existingObject);
			existingObject = null;
		}
		
		GameObject instance = LevelEditor.CreateObject(currentPrefabList, currentPrefabIndex, true);
		instance.transform.position   = currentObject.transform.position;
		instance.transform.rotation   = currentObject.transform.rotation;
		instance.transform.localScale = currentObject.transform.localScale;
		
		CancelPlacement();
	}
	
	/// <summary>
	/// Drops the ghost and shows the original again if placement was abandoned; a later placement
	/// no longer edits it.
	/// </summary>
	private void CancelPlacement()
	{
		// Enable existing object
		if (existingObject != null)
		{
			existingObject.SetActive(true);
			existingObject = null;
		}
		
		// Clear current
		Destroy(currentObject);
		currentObject = null;
	}
	
	// Creates a clone of the prefab as a visual representation of placement
	private void StartPlacement(GameObject prefab)
	{
		// The temporary copy is made active so the ghost cloned from it is active. It also takes
		// an edited object's scale and position, and it is destroyed once the ghost exists.
		prefab = Instantiate(prefab);
		prefab.gameObject.SetActive(true);
		
		if (existingObject != null)
		{
			prefab.transform.localScale = existingObject.transform.localScale;
			prefab.transform.position   = existingObject.transform.position;
		}
		
		Bounds localBounds = LevelController.GetRendererBounds(prefab);
		// A pivot at y 0 with its renderer bottom at -1 gives an offset of 1.
		currentObjectYOffset = prefab.transform.position.y - localBounds.min.y;
		
		currentObject = CreatePrefabVisual(prefab);
		
		Destroy(prefab);
	}
	
	// Creates a visual model of a prefab
	private static GameObject CreatePrefabVisual(GameObject prefab)
	{
		// Instantiate and turn off physics and collision
		GameObject obj = Instantiate(prefab);
		
		// Disable physics
		Rigidbody[] rigidbodies = obj.GetComponentsInChildren<Rigidbody>();
		// Kinematic bodies and disabled colliders keep the ghost still and out of the scene
		// raycast, so the ray does not hit the ghost itself.
		for (int i = 0; i < rigidbodies.Length; ++i)
		{
			rigidbodies[i].isKinematic = true;
		}
		
		// Disable colliders
		Collider[] colliders = obj.GetComponentsInChildren<Collider>();
		for (int i = 0; i < colliders.Length; ++i)
		{
			colliders[i].enabled = false;
		}
		
		return obj;
	}
	#endregion
}
