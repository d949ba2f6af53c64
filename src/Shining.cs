/*
 * Spins the object around z without end, one full turn every 20 seconds, while it is enabled.
 */
using Holoville.HOTween;
using UnityEngine;

public class Shining : MonoBehaviour
{
    Tweener tweener;

	void OnEnable () 
	{
        if (tweener != null && !tweener.destroyed)
            tweener.Kill();
        // Beyond360 keeps the -360 target as a full turn instead of the shortest path, and
        // Loops(-1) repeats it forever.
        TweenParms tParms = new TweenParms().Prop("localRotation", new Holoville.HOTween.Plugins.PlugQuaternion(new Vector3(0, 0, -360), EaseType.Linear, false).Beyond360()).Loops(-1, LoopType.Restart);
        tweener = HOTween.To(transform, 20f, tParms);
	}

    void OnDisable()
    {
        if (tweener != null && !tweener.destroyed)
        {
            tweener.Kill();
            tweener = null;
        }
    }
}
