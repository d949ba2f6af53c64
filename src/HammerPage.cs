/*
 * Loops a hammer help animation. `finger1` presses while the background changes colour and tiles
 * 0, 2, 3, 4 and 6 blink, then `finger2` presses and tile 3 gets `UseHammer` while four blinks
 * stop. Each stage is a callback at a fixed time in an endlessly looping HOTween sequence. The
 * first callback calls `InitAnimateBlock`, which puts tile 3 back to NO5, stops all blinking,
 * restores the background colour and hides `finger2`.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class HammerPage : HelpPage
{
    public BoardTile[] boardTiles;
    public GameObject finger1;
    public GameObject finger2;
    public tk2dSprite hammerBg;

    public override void StartAnimation()
    {
        if (seq != null) seq.Kill();

        seq = new Sequence(new SequenceParms().Loops(-1));
        seq.InsertCallback(0.0f, delegate { InitAnimateBlock(); });
        seq.InsertCallback(0.3f, delegate
        {
            // Kills any tween still on `finger1` before resetting its scale to 1.2, so the new
            // press starts from a known size.
            HOTween.Kill(finger1.transform);
            finger1.gameObject.SetActive(true);
            finger1.transform.localScale = Vector3.one * 1.2f;
            Vector3 fingerTargetScale = Vector3.one * 0.8f;
            // Starts the press tween at the same time as this callback, outside the looping
            // sequence, so each pass does not add to it.
            HOTween.To(finger1.transform, 0.5f, new TweenParms().Prop("localScale", fingerTargetScale).Ease(EaseType.EaseInQuad));
        });

        // Releases `finger1` back to 1.2 scale with `EaseOutQuad`, mirroring the press above.
        seq.InsertCallback(0.8f, delegate
        {
            hammerBg.color = new Color(0, 0.7490196f, 0.6862745f, 1);
            boardTiles[0].BlinkBlock(true);
            boardTiles[2].BlinkBlock(true);
            boardTiles[3].BlinkBlock(true);
            boardTiles[4].BlinkBlock(true);
            boardTiles[6].BlinkBlock(true);
            HOTween.To(finger1.transform, 0.5f, new TweenParms().Prop("localScale", Vector3.one * 1.2f).Ease(EaseType.EaseOutQuad));
        });
        seq.AppendInterval(1.5f);

        // Swaps `finger2` in for `finger1` and repeats the same 1.2-to-0.8 press on it.
        seq.InsertCallback(1.8f, delegate
        {
            finger1.gameObject.SetActive(false);
            finger2.gameObject.SetActive(true);
            HOTween.Kill(finger2.transform);
            finger2.transform.localScale = Vector3.one * 1.2f;
            Vector3 fingerTargetScale = Vector3.one * 0.8f;
            HOTween.To(finger2.transform, 0.5f, new TweenParms().Prop("localScale", fingerTargetScale).Ease(EaseType.EaseInQuad));
        });

        seq.AppendInterval(1.5f);
        // Tile 3 keeps blinking after this point; `InitAnimateBlock` stops it at the start of the
        // next loop.
        seq.InsertCallback(2.8f, delegate
        {
            finger2.gameObject.SetActive(false);
            boardTiles[3].UseHammer(true);
            boardTiles[0].BlinkBlock(false);
            boardTiles[2].BlinkBlock(false);
            boardTiles[4].BlinkBlock(false);
            boardTiles[6].BlinkBlock(false);
            // Same colour that `InitAnimateBlock` restores.
            hammerBg.color = new Color(0.20392157f, 0.22745098f, 0.3137255f, 1);
        });

        seq.AppendInterval(1.5f);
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

    /// <summary>
    /// `finger1` is not touched here; it is shown in the 0.3 s callback and hidden at 1.8 s.
    /// </summary>
    private void InitAnimateBlock()
    {
        boardTiles[3].SetTile(Tile.TYPE.NO5);
        boardTiles[0].BlinkBlock(false);
        boardTiles[2].BlinkBlock(false);
        boardTiles[3].BlinkBlock(false);
        boardTiles[4].BlinkBlock(false);
        boardTiles[6].BlinkBlock(false);
        hammerBg.color = new Color(0.20392157f, 0.22745098f, 0.3137255f, 1);
        finger2.gameObject.SetActive(false);
    }
}
