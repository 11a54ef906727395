// Stands in for NGUI.
using UnityEngine;

/// <summary>
/// What a widget is drawn with: a material of its own that the code may set values on.
/// </summary>
public class UIDrawCall
{
	public Material dynamicMaterial;

	public UIDrawCall(Texture texture)
	{
		dynamicMaterial = new Material(Shader.Find("Unlit/Transparent Colored"));
		dynamicMaterial.mainTexture = texture;
	}
}
