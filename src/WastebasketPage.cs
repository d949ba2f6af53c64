/*
 * Loops a wastebasket help animation: a block goes in and a new one comes out. `inBlockAni`
 * follows a curved three-point path while `inBlockRoot` shrinks to zero, and the wastebasket opens
 * and closes. Then `outBlockAni` follows the reversed path while `outBlockRoot` grows to full
 * size. `InitAnimateBlock` returns both blocks and scales to these start values and idles the
 * basket.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;

public class WastebasketPage : HelpPage
{
    public GameObject inBlockAni;
    public GameObject inBlockRoot;
    public GameObject outBlockAni;
    public GameObject outBlockRoot;
    public Wastebasket wastebasket;
    public tk2dSprite finger;

    public override void StartAnimation()
    {
        // A previous sequence is completed, not killed, before the new one replaces it.
        if (seq != null) seq.Complete();
        float width = 2.5f;
        Vector3 startPos = new Vector3(width, 0, 0);

        seq = new Sequence(new SequenceParms().Loops(-1));
        // Path from (2.5, 0, 0) over (0, 1.35, 0) to (-2.5, 0, 0); the 1.35 rise at the midpoint
        // gives the arc.
        Vector3[] path = new Vector3[]
        {
            startPos,
            new Vector3(startPos.x - width, startPos.y + 1.35f, startPos.z),
            new Vector3(startPos.x - (width * 2), startPos.y, startPos.z)
        };

        TweenParms tweenParms;

        tweenParms = new TweenParms().Prop("localPosition", new PlugVector3Path(path, PathType.Curved)).Ease(EaseType.EaseInOutQuad);
        seq.Append(HOTween.To(inBlockAni.transform, 1f, tweenParms));
        tweenParms = new TweenParms().Prop("localScale", new Vector3(0, 0, 0)).Ease(EaseType.EaseOutQuad);
        seq.Insert(0.3f, HOTween.To(inBlockRoot.transform, 1f, tweenParms));

        float openDuration = 0.22f;
        // The lid opens at 0.7 s and closes 0.22 s later, at 0.92 s.
        seq.InsertCallback(0.7f, delegate
        {
            wastebasket.AnimateOpen();
        });

        seq.InsertCallback(0.7f + openDuration, delegate
        {
            wastebasket.StopAnimation();
            wastebasket.AnimateClose();
        });

        seq.AppendInterval(0.2f);

        // `Array.Reverse` works in place, so the path is cloned first to keep the in-path
        // unchanged.
        Vector3[] returnPath = (Vector3[])path.Clone();
        System.Array.Reverse(returnPath);

        tweenParms = new TweenParms().Prop("localPosition", new PlugVector3Path(returnPath, PathType.Curved)).Ease(EaseType.EaseInOutQuad);
        seq.Append(HOTween.To(outBlockAni.transform, 1f, tweenParms));

        tweenParms = new TweenParms().Prop("localScale", Vector3.one).Ease(EaseType.EaseOutQuad);
        // Starts at 1.6 s, as the outgoing block travels its path.
        seq.Insert(1.6f, HOTween.To(outBlockRoot.transform, 1f, tweenParms));

        seq.AppendInterval(0.3f);
        seq.Play();
    }

    public override void StopAnimation()
    {
        if (seq != null)
        {
            seq.Kill();
            InitAnimateBlock();
        }
    }

    private void InitAnimateBlock()
    {
        // These match the path ends: the in-block starts at x 2.5 and the out-block at -2.5, the
        // reversed path's first point. The out-block's root starts at zero scale.
        inBlockAni.transform.localPosition = new Vector3(2.5f, 0, 0);
        outBlockAni.transform.localPosition = new Vector3(-2.5f, 0, 0);
        inBlockRoot.transform.localScale = Vector3.one;
        outBlockRoot.transform.localScale = Vector3.zero;

        wastebasket.StopAnimation();
        wastebasket.AnimateClose();
        wastebasket.AnimateIdle();
    }
}
