/*
 * Help popup that loops a board animation. It fills five board tiles, clears two corners, merges
 * into the centre tile, explodes it and clears the tiles beside it with fireworks. Entry starts
 * the loop after 0.5 s, and leaving kills it and restores the tiles.
 */
using PriveLio;
using PriveLio.Diagnostics;
using Holoville.HOTween;
using UnityEngine;

public class SevenHelpPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd {
	[SerializeField]
	private Camera cam;
	[SerializeField]
	private GameObject curtain;
	public BoardTile[] boardTiles;

	private Sequence seq = null;

	void Start()
	{
		CheckInspectorMember();

	}

	public void DoDataExchange() {}

	public void OnEnterPopup( object param ) {
		// Invoke finds the method by name, so renaming AnimateExplode silently stops the
		// animation.
		Invoke ("AnimateExplode", 0.5f);
	}

	public void OnLeavePopup() {
		// Killing the sequence and resetting the tiles leaves the board in its starting layout for
		// the next opening.
		if (seq != null)
		{
			seq.Kill ();
			InitAnimateBlock ();
		}
	}

	void OnEscape()
	{
		BMSoundHelper.Play("button");
		Scene.ClosePopup("SevenHelpPopup", null);
	}

	void OnClickClose()
	{
		BMSoundHelper.Play("button");
		Scene.ClosePopup("SevenHelpPopup", null);
	}

	void OnClickOk()
	{
		BMSoundHelper.Play("button");
		Scene.ClosePopup("SevenHelpPopup", null);
	}

	void AnimateExplode()
	{
		// Kills any earlier sequence so repeated entries do not run overlapping loops.
		if (seq != null)
		{
			seq.Kill();
		}

		// Loops(-1) repeats forever. Each pass starts with InitAnimateBlock at time 0, which
		// rebuilds the board.
		seq = new Sequence (new SequenceParms().Loops (-1));
		seq.InsertCallback (0, () => 
		{
			InitAnimateBlock ();
		});

		seq.InsertCallback (0.3f, () =>
		{
			// LU, RD 7 block disappear
			boardTiles[0].SetTile (Tile.TYPE.EMPTY);
			boardTiles[6].SetTile (Tile.TYPE.EMPTY);

			boardTiles[ 3 ].AnimateMergeSource(ConstData.DIR.LD);
			boardTiles[ 3 ].AnimateMergeSource(ConstData.DIR.RU);

		});

		seq.AppendInterval (0.47f);

		seq.InsertCallback (0.47f, () => 
		{
			boardTiles [3].SetTile (Tile.TYPE.EMPTY);
		});

		seq.InsertCallback (0.52f, () =>
		{
			boardTiles[3].explodeImg.gameObject.SetActive(true);
		});

		// Insert places items at absolute times in seconds, so their order in code does not
		// matter. The explode tween starts as the explode image appears at 0.52.
		seq.Insert (0.52f, boardTiles [3].AnimateExplodeMAX ());

		seq.InsertCallback (1.02f, () => 
		{
			boardTiles [3].animationImg.gameObject.SetActive (true);
			boardTiles[3].transform.Find("Fireworks").gameObject.SetActive(true);
		});

		seq.Insert (1.02f, boardTiles [3].AnimateAfterExplode5 ());
		seq.Insert (1.07f, boardTiles [2].AnimateAfterExplode6 (ConstData.DIR.L, 0f));
		seq.Insert (1.07f, boardTiles [4].AnimateAfterExplode6 (ConstData.DIR.R, 0f));
		seq.Insert (1.07f, boardTiles [2].AnimateAfterExplode7 (ConstData.DIR.L, 0f));
		seq.Insert (1.07f, boardTiles [4].AnimateAfterExplode7 (ConstData.DIR.R, 0f));

		seq.InsertCallback (1.22f, () =>
		{
			boardTiles[2].SetTile(Tile.TYPE.EMPTY);
			boardTiles [2].animationImg.gameObject.SetActive (true);
			boardTiles[2].transform.Find("Fireworks").gameObject.SetActive(true);
			// Fireworks are moved 0.3 right and 0.3 down from each tile's animation image, with z
			// set to -10.
			Vector3 leftFireworksPos = boardTiles [2].animationImg.transform.position;
			leftFireworksPos.x += 0.3f;
			leftFireworksPos.y -= 0.3f;
			leftFireworksPos.z = -10;
			boardTiles[2].transform.Find("Fireworks").transform.position = leftFireworksPos;

			boardTiles[4].SetTile(Tile.TYPE.EMPTY);
			boardTiles [4].animationImg.gameObject.SetActive (true);
			boardTiles[4].transform.Find("Fireworks").gameObject.SetActive(true);
			Vector3 rightFireworksPos = boardTiles [4].animationImg.transform.position;
			rightFireworksPos.x += 0.3f;
			rightFireworksPos.y -= 0.3f;
			rightFireworksPos.z = -10;
			boardTiles[4].transform.Find("Fireworks").transform.position = rightFireworksPos;
		});
		
		seq.Insert (1.22f, boardTiles [2].AnimateAfterExplode8 (ConstData.DIR.L, true));
		seq.Insert (1.22f, boardTiles [4].AnimateAfterExplode8 (ConstData.DIR.R, true));

		seq.InsertCallback (1.52f, () => 
		{
			BMPool.Abandon(boardTiles [2].transform.Find("Fireworks").gameObject);
			BMPool.Abandon(boardTiles [3].transform.Find("Fireworks").gameObject);
			BMPool.Abandon(boardTiles [4].transform.Find("Fireworks").gameObject);
		});

		// Adds a 1 s pause at the end of the sequence before the loop restarts.
		seq.AppendInterval (1f);

		seq.Play ();

	}

	/// <summary>
	/// Restores the starting layout: the centre and both corner tiles hold S, and the two side
	/// tiles hold NO6. Tiles 2, 3 and 4 are the ones that explode, so only their images need
	/// resetting.
	/// </summary>
	void InitAnimateBlock()
	{
		ResetImages (boardTiles [2]);
		ResetImages (boardTiles [3]);
		ResetImages (boardTiles [4]);

		boardTiles [0].SetTile (Tile.TYPE.S);
		boardTiles [2].SetTile (Tile.TYPE.NO6);
		boardTiles [3].SetTile (Tile.TYPE.S);
		boardTiles [4].SetTile (Tile.TYPE.NO6);
		boardTiles [6].SetTile (Tile.TYPE.S);
	}

	void ResetImages(BoardTile bt)
	{
		bt.ResetExplodeImg ();
		bt.ResetBlockImg ();
	}

	void CheckInspectorMember()
	{
		Debugger.Assert(cam != null, "SevenHelpPopupHandler.cam");
		Debugger.Assert(curtain != null, "SevenHelpPopupHandler.curtain");
		Debugger.Assert(boardTiles != null, "SevenHelpPopupHandler.boardTiles");
	}
}
