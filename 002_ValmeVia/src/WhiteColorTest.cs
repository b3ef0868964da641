/*
 * Switches the held material to an outline shader with a fixed width.
 */
using UnityEngine;

public class WhiteColorTest : MonoBehaviour
{
	private Material _material;

	void Start ()
	{
		
	}


	void changeShader()
	{
		_material.shader = Shader.Find("MyShader/Outline");
		_material.SetFloat("_OutlineWidth", 0.11f);
	}
}
