// Stands in for NGUI.
using UnityEngine;

/// <summary>
/// What a widget is drawn with: a material of its own that the code may set values on.
/// </summary>
public class UIDrawCall
{
	public Material dynamicMaterial;

	public UIDrawCall(Material baseMaterial, Texture texture)
	{
		dynamicMaterial = baseMaterial != null ? new Material(baseMaterial) : new Material(Shader.Find("Unlit/Transparent Colored"));
		if (texture != null) dynamicMaterial.mainTexture = texture;
	}
}
