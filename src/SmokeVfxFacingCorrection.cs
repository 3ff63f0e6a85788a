using UnityEngine;

/// <summary>
/// Keeps the smoke pointing straight up every frame, whatever rotation its parent has.
/// </summary>
public class SmokeVfxFacingCorrection : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		transform.forward = Vector3.up;
	}
}
