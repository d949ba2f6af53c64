/*
 * On start, the loading screen logs real time since startup, scales itself to cover the camera's
 * screen extents, and loads the Play level asynchronously while the activity indicator shows.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class LoadingHandler : MonoBehaviour
{
	public tk2dCamera cam;

	void Start()
	{
		DWATTLight.logEvent("LoadCompleteTime", Time.realtimeSinceStartup.ToString(), "IN");
		
		StretchScale();
		Application.LoadLevelAsync("Play");
		Handheld.StartActivityIndicator();
    }

	void StretchScale()
	{
		var tex = renderer.sharedMaterial.mainTexture;
		var windowRect = cam.ScreenExtents;
		float texRatio = (float)tex.width / tex.height;
		float windowRatio = windowRect.width / windowRect.height;
		
		// This is a cover fit: a wider texture matches the window height, so with a ratio of 2 and
		// a height of 10 the width becomes 20.
		if(texRatio > windowRatio)
		{
			transform.localScale = new Vector3(windowRect.height * texRatio , windowRect.height, 1);
		}
		else
		{
			transform.localScale = new Vector3(windowRect.width, windowRect.width / texRatio, 1);
		}
	}
}
