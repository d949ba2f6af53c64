/*
 * Loops an undo help animation. The finger presses, the undo curtain appears, and tile 3 is
 * emptied with the undo sound. Each loop starts by hiding the curtain and restoring tiles 3 to 6
 * to NO5, NO6, NO5, NO6, with tile 3's explode and block images reset.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;

public class UndoPage : HelpPage
{
    public BoardTile[] boardTiles;
    public GameObject finger;
    public GameObject undoCurtain;

    public override void StartAnimation()
    {
        if (seq != null) seq.Kill();
        seq = new Sequence(new SequenceParms().Loops(-1));
        // The curtain is hidden only in this callback; `InitAnimateBlock` does not touch it.
        seq.InsertCallback(0.0f, delegate
        {
            InitAnimateBlock();
            undoCurtain.gameObject.SetActive(false);
        });

        seq.InsertCallback(0.3f, delegate
        {
            // Kills any tween still on the finger so the press restarts from scale 1.2.
            HOTween.Kill(finger.transform);
            finger.transform.localScale = Vector3.one * 1.2f;
            Vector3 fingerTargetScale = Vector3.one * 0.8f;
            HOTween.To(finger.transform, 0.5f, new TweenParms().Prop("localScale", fingerTargetScale).Ease(EaseType.EaseInQuad));
        });

        seq.InsertCallback(0.8f, delegate
        {
            undoCurtain.gameObject.SetActive(true);
            HOTween.To(finger.transform, 0.5f, new TweenParms().Prop("localScale", Vector3.one * 1.2f).Ease(EaseType.EaseOutQuad));
        });
        seq.AppendInterval(1.5f);

        // Runs after the 1.5 s interval appended above, and empties tile 3.
        seq.InsertCallback(1.8f, delegate
        {
            BMSoundHelper.Play("undo");
            boardTiles[3].SetTile(Tile.TYPE.EMPTY);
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
    /// Resets tile 3's explode and block images before giving it NO5 again.
    /// </summary>
    private void InitAnimateBlock()
    {
        ResetImages(boardTiles[3]);
        boardTiles[3].SetTile(Tile.TYPE.NO5);
        boardTiles[4].SetTile(Tile.TYPE.NO6);
        boardTiles[5].SetTile(Tile.TYPE.NO5);
        boardTiles[6].SetTile(Tile.TYPE.NO6);
    }

    private void ResetImages(BoardTile bt)
    {
        bt.ResetExplodeImg();
        bt.ResetBlockImg();
    }
}
