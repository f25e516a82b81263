/*
 * Scrolls the vertical offset of the first skinned-mesh material's _VertNM texture downward, by
 * one unit per second.
 */
using UnityEngine;

public class UVScroller : MonoBehaviour 
{
	private float scrollTimer;
	
	private Material mat;
	
	void Start()
	{
		mat = gameObject.GetComponent<SkinnedMeshRenderer>().materials[0];
	}
	
	void Update()
	{
		scrollTimer -= Time.deltaTime;
		
		mat.SetTextureOffset("_VertNM", new Vector2(0, scrollTimer));
	}
}
