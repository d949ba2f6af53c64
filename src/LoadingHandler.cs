using UnityEngine;

/// <summary>
/// Fills the screen with the texture, then loads the Play level asynchronously.
/// </summary>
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
		float wws_r = (float)tex.width / (float)tex.height;
		float wndratio = windowRect.width / windowRect.height;
		
		// Scales to cover the screen and keep the texture aspect; the wider side overflows, e.g.
		// 2:1 art on 1.5:1 height 10 gives 20 x 10.
		if(wws_r > wndratio)
		{
			transform.localScale = new Vector3(windowRect.height * wws_r , windowRect.height, 1);
		}
		else
		{
			transform.localScale = new Vector3(windowRect.width, windowRect.width / wws_r, 1);
		}
	}
}
