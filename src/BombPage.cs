/*
 * Loops a bomb-mode help animation on a few board tiles. Tiles 0, 2, 4 and 6 hold NO2 with
 * `SetBombNotAnimate(7, true)`, a NO2 block slides onto tile 3, and merge effects leave tile 3 as
 * NO3 with the others emptied. `StartAnimation` builds the endless HOTween sequence, whose first
 * callback calls `InitAnimateBlock` to reset every tile and the moving block. `TileMergeAnimate1`
 * and `TileMergeAnimate2` fire at fixed times within each loop.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;

public class BombPage : HelpPage
{
    public BoardTile[] boardTiles;
    public GameObject BlockAniObj;
    public BoardTile block;
    /// <summary>
    /// Holds `Vector3.one` until `StartAnimation` records the block's real start.
    /// `InitAnimateBlock` restores the block to this position on every loop and on stop.
    /// </summary>
    private Vector3 originalPos = Vector3.one;

    public override void StartAnimation()
    {
        if (seq != null) seq.Kill();

        originalPos = BlockAniObj.transform.localPosition;
        // `Loops(-1)` repeats the sequence until `StopAnimation` or a new `StartAnimation` kills
        // it.
        seq = new Sequence(new SequenceParms().Loops(-1));
        seq.InsertCallback(0.0f, delegate { InitAnimateBlock(); });
        seq.AppendInterval(0.5f);
        float blockZ = BlockAniObj.transform.localPosition.z;
        // The target keeps the block's own z, so only x and y tween onto tile 3 and the block
        // keeps its depth.
        Vector3 targetPos = boardTiles[3].transform.localPosition;
        targetPos.z = blockZ; 
        seq.Append(HOTween.To(BlockAniObj.transform, 0.5f, new TweenParms().Prop("localPosition", targetPos).Ease(EaseType.EaseInOutQuad)));
        // At 1.0 s, when the 0.5 s move started at 0.5 s has ended, the block is hidden and tile 3
        // shows NO2. The merge follows at 1.3 s.
        seq.InsertCallback(1.0f, TileMergeAnimate1);
        seq.InsertCallback(1.3f, TileMergeAnimate2);
        seq.AppendInterval(1.0f);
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
    /// Empties every tile before setting the four NO2 tiles, undoing the NO3 and emptied tiles left
    /// by the previous loop.
    /// </summary>
    private void InitAnimateBlock()
    {
        for (int i = 0; i < boardTiles.Length; ++i)
        {
            boardTiles[i].SetTile(Tile.TYPE.EMPTY);
        }
        boardTiles[0].SetTile(Tile.TYPE.NO2);
        boardTiles[2].SetTile(Tile.TYPE.NO2);
        boardTiles[4].SetTile(Tile.TYPE.NO2);
        boardTiles[6].SetTile(Tile.TYPE.NO2);
        boardTiles[0].SetBombNotAnimate(7, true);
        boardTiles[2].SetBombNotAnimate(7, true);
        boardTiles[4].SetBombNotAnimate(7, true);
        boardTiles[6].SetBombNotAnimate(7, true);
        block.SetTile(Tile.TYPE.NO2);
        BlockAniObj.transform.localPosition = originalPos;
        BlockAniObj.SetActive(true);
    }

    private void TileMergeAnimate1()
    {
        BlockAniObj.SetActive(false);
        boardTiles[3].SetTile(Tile.TYPE.NO2);
    }

    /// <summary>
    /// Shows tile 3's pads toward R, L, RU and LD and plays merge animations from those four
    /// directions. It hides the visuals and numbers of tiles 0, 2, 4 and 6 before setting them to
    /// EMPTY, and sets tile 3 to NO3.
    /// </summary>
    private void TileMergeAnimate2()
    {
        boardTiles[3].SetPadActive(ConstData.DIR.R, true);
        boardTiles[3].SetPadActive(ConstData.DIR.L, true);
        boardTiles[3].SetPadActive(ConstData.DIR.RU, true);
        boardTiles[3].SetPadActive(ConstData.DIR.LD, true);

        boardTiles[0].SetActualTileActive(false);
        boardTiles[2].SetActualTileActive(false);
        boardTiles[4].SetActualTileActive(false);
        boardTiles[6].SetActualTileActive(false);

        boardTiles[0].SetNumberTextActive(false);
        boardTiles[2].SetNumberTextActive(false);
        boardTiles[4].SetNumberTextActive(false);
        boardTiles[6].SetNumberTextActive(false);

        boardTiles[3].AnimateMergeSource(ConstData.DIR.R);
        boardTiles[3].AnimateMergeSource(ConstData.DIR.L);
        boardTiles[3].AnimateMergeSource(ConstData.DIR.RU);
        boardTiles[3].AnimateMergeSource(ConstData.DIR.LD);

        boardTiles[3].SetNumberTextActive(false);
        boardTiles[3].SetActualTile7Active(false);
        boardTiles[3].SetTile(Tile.TYPE.NO3);

        boardTiles[0].SetTile(Tile.TYPE.EMPTY);
        boardTiles[2].SetTile(Tile.TYPE.EMPTY);
        boardTiles[4].SetTile(Tile.TYPE.EMPTY);
        boardTiles[6].SetTile(Tile.TYPE.EMPTY);
    }
}
