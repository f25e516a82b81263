/*
 * Simulates a sine-wave water surface whose height depends only on world x and elapsed time. Just
 * before any camera draws the water, the water object and a downward orthographic camera follow
 * that camera horizontally. The offscreen camera renders the masked layers into a texture that the
 * shared water material uses as its main texture. Wave and fog parameters are then pushed to all
 * shaders as globals. An optional looping ambience sound has its volume driven by Amplitude
 * through a curve.
 */
using UnityEngine;


public class Water : Singleton<Water>
{	
	public float Amplitude = 0.5f;
	public float Speed = 1.0f;
	public float Frequency = 0.3f;
	
	public Color WaterFogColor = Color.black;
	
	public float WaterFogScale = 0.2f;
	
	public LayerMask OffscreenMask;
	
	public AudioClip SoundAmbience;
	public AnimationCurve SoundAmbienceVolumeRamp;
	
	private GameObject _water;
	private float _elapsedTime;	
	private Camera _offscreenCamera;
	private RenderTexture _offscreenTexture;
	private Material _sharedMaterial;
	private AudioSource _audioSource;
	
	public float GetHeight(Vector3 pos)
	{
		float baseHeight = transform.position.y;
		float height = GetLocalHeight(pos) + baseHeight;
		
		return height;
	}
	
	/// <summary>
	/// Height is sin(x * Frequency + elapsed) * Amplitude; z is ignored. With the defaults, x = 0
	/// at elapsed 0 gives 0, and at elapsed π/2 it peaks at 0.5.
	/// </summary>
	public float GetLocalHeight(Vector3 pos)
	{
		float offsetX = pos.x * Frequency + _elapsedTime;
		
		float y = Mathf.Sin(offsetX) * Amplitude;
		
		return y;
	}
	
	void Awake()
	{
	}

	// Use this for initialization
	void Start()
	{
		_audioSource = GetComponent<AudioSource>();
		if (_audioSource != null)
		{
			_audioSource.clip = SoundAmbience;
			_audioSource.loop = true;
			_audioSource.Play();
		}
		
		// Create RenderTexture
		_offscreenTexture = new RenderTexture(1024, 1024, 16);
		_offscreenTexture.Create();
		
		_offscreenCamera = CreateOffscreenCamera(gameObject);
		_offscreenCamera.targetTexture = _offscreenTexture;
		
		Renderer renderer = GetComponent<Renderer>();
		_sharedMaterial = renderer.sharedMaterial;
		// Setting the texture on sharedMaterial changes it for every renderer that shares this
		// material.
		renderer.sharedMaterial.mainTexture = _offscreenTexture;
	}
	
	void OnDestroy()
	{
		Destroy(_offscreenTexture);
	}
	
	// Update is called once per frame
	void Update()
	{
		_elapsedTime += Time.deltaTime * Speed;
		
		if (_audioSource != null)
		{
			_audioSource.volume = SoundAmbienceVolumeRamp.Evaluate(Amplitude);
		}
	}
	
	Camera CreateOffscreenCamera(GameObject tile)
	{
		Camera offscreenCamera = new GameObject("offscreen-camera").AddComponent<Camera>();
		offscreenCamera.cullingMask = OffscreenMask;
		offscreenCamera.transform.SetParent(tile.transform, false);
		offscreenCamera.transform.localPosition = Vector3.up * 1.0F;
		offscreenCamera.transform.rotation = Quaternion.LookRotation(Vector3.down, Vector3.forward);
		offscreenCamera.clearFlags = CameraClearFlags.SolidColor;
		offscreenCamera.backgroundColor = Color.clear;
		offscreenCamera.orthographic = true;
		offscreenCamera.orthographicSize = 50.0F;
		// Kept disabled so it draws only when OnWillRenderObject calls Render.
		offscreenCamera.enabled = false;
		
		return offscreenCamera;
	}
	
	void OnWillRenderObject()
	{
		Vector3 pos = Camera.current.transform.position;
		pos.y = transform.position.y;
		transform.position = pos;
		
		Vector3 offPos = Camera.current.transform.position;
		offPos.y = _offscreenCamera.transform.position.y;
		_offscreenCamera.transform.position = offPos;
		
		_offscreenCamera.Render();
		
		Shader.SetGlobalVector("_WaterParams", new Vector4(Frequency, Amplitude, transform.localScale.y, _elapsedTime));
		Shader.SetGlobalColor("_WaterFogColor", WaterFogColor);
		Shader.SetGlobalFloat("_WaterFogScale", WaterFogScale);
		
		// Makes the viewing camera produce a depth texture that shaders can sample.
		Camera.current.depthTextureMode = DepthTextureMode.Depth;
	}
}
