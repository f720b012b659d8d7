/*
 * Groups a renderer with its original and alpha material arrays and a fade-out flag that defaults
 * to true.
 */
using UnityEngine;

public class FadeoutLOSInfo {
	
	public Renderer renderer;
	
	public Material[] originalMaterials;
	public Material[] alphaMaterials;
	
	public bool needFadeOut = true;
	
	
	public FadeoutLOSInfo() {
	}
}
