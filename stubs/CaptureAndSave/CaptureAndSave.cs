// Stand-in for the CaptureAndSave asset, which captures the screen and saves the picture to the
// device's photo album. There is no rendered screen and no album here: a capture is kept by its
// file name in the album list, and the success event tells it.
using System;
using System.Collections.Generic;
using UnityEngine;

public class CaptureAndSave : MonoBehaviour
{
	public string FILENAME_PREFIX = "Screenshot";
	public string ALBUM_NAME = "Screenshots";

	// The pictures saved, "album/file name", oldest first.
	public static readonly List<string> album = new List<string>();

	public void CaptureAndSaveToAlbum()
	{
		string file = ALBUM_NAME + "/" + FILENAME_PREFIX + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + "_" + album.Count + ".png";
		album.Add(file);
		CaptureAndSaveEventListener.OnSuccess(file);
	}
}

public static class CaptureAndSaveEventListener
{
	public static event Action<string> onError;
	public static event Action<string> onSuccess;

	internal static void OnSuccess(string msg)
	{
		if (onSuccess != null)
			onSuccess(msg);
	}
}
