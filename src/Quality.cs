/*
 * Maps the quality slider onto sea rendering: above 0.8 the sea uses the high-detail mesh, and
 * above 0.5 it uses the high material plus the specular object. Update polls the slider every
 * frame and reapplies the settings whenever the value differs from the static quality last
 * applied.
 */
using UnityEngine;
using System;
using Boo.Lang.Runtime;

[Serializable]
public class Quality : MonoBehaviour	
{
	public GameObject sea;
	public GameObject seaSpecular;
	public Mesh seaMeshLo;
	public Mesh seaMeshHi;
	public Material seaMatLo;
	public Material seaMatHi;
	
	[NonSerialized]
	public static float quality = -1;	//last quality for comparation
	[NonSerialized]
	public static Color colorWater;
	[NonSerialized]
	public static Color colorWaterNoSurface;

	// Use this for initialization
	public virtual void  Start ()
	{
		// Start sets the low material first; UpdateQuality then replaces it when quality exceeds
		// 0.5.
		sea.SetActive (true);
		(sea.renderer).material = seaMatLo;
		UpdateQuality ();
	}
	
	public virtual void  UpdateQuality ()
	{
		quality = MUI_data.GetFloat (eSlider.Quality);
		
		// water quality
		sea.renderer.enabled = true;
		Shader.SetGlobalColor ("_ColorWater", colorWater);
		if (WaterWaves ())
		{
			if ((sea.GetComponent (typeof(MeshFilter)) as MeshFilter).mesh != seaMeshHi)
				(sea.GetComponent (typeof(MeshFilter)) as MeshFilter).mesh = seaMeshHi;
		} else
		{
			if ((sea.GetComponent (typeof(MeshFilter)) as MeshFilter).mesh != seaMeshLo)
				(sea.GetComponent (typeof(MeshFilter)) as MeshFilter).mesh = seaMeshLo;
		}
		
		// For example, 0.6 gives the high material and specular but keeps the low mesh, since
		// waves need a value above 0.8.
		if (quality > 0.5)
		{
			seaSpecular.SetActive (true);
			(sea.renderer).material = seaMatHi;
		} else
		{
			seaSpecular.SetActive (false);
			(sea.renderer).material = seaMatLo;
		}
		
	}
	
	public static bool WaterWaves ()
	{
		return quality > 0.8;
	}

	
	public virtual void  Update ()
	{
		if (quality != MUI_data.GetFloat (eSlider.Quality))
			UpdateQuality ();
	}
}
