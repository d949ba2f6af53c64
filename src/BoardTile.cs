/*
 * Holds one board cell's look and state: block image, number text, the pads and move animators
 * toward its six neighbours, merge, hammer and explosion effects, and an optional bomb with a
 * countdown and warning marks. SetTile is the central state change. It sets Type, refreshes the
 * visuals and ends with InitBomb, so a bomb must be armed with SetBomb or SetBombNotAnimate after
 * it. The bomb then runs through UpdateBombCountDown, IsExplosionBomb and AnimateExplosionBomb.
 * Tweens take ids from a transform's instance ID, so starting an effect again first completes or
 * kills the earlier run on the same object.
 */
using UnityEngine;
using System;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins;
using Holoville.HOTween.Plugins.Core;
using Data;
using PriveLio;
using PriveLio.Diagnostics;

public class BoardTile : Tile
{
	/// <summary>
	/// Countdown value at or below which the count text turns red and the warning marks blink. For
	/// example, a bomb armed with 5 reaches 3 after two UpdateBombCountDown calls, and the blink
	/// starts there.
	/// </summary>
	private const int BOMB_MARK_ANI_COUNT = 3;

	public tk2dSprite animationImg;
	public tk2dSprite explodeImg;
	public tk2dSprite shadowImg;

	/// <summary>
	/// One pad per side. SetPadActive and AnimateMergeSource both light the side opposite the given
	/// direction, so DIR.R uses pad_L and DIR.RU uses pad_LD.
	/// </summary>
	public tk2dSprite pad_RU;
	public tk2dSprite pad_R;
	public tk2dSprite pad_RD;
	public tk2dSprite pad_LD;
	public tk2dSprite pad_L;
	public tk2dSprite pad_LU;

	public tk2dSprite hammerImg;

	public tk2dSpriteAnimator mergeAni;

	public tk2dSpriteAnimator moveAni_RU;
	public tk2dSpriteAnimator moveAni_R;
	public tk2dSpriteAnimator moveAni_RD;
	public tk2dSpriteAnimator moveAni_LD;
	public tk2dSpriteAnimator moveAni_L;
	public tk2dSpriteAnimator moveAni_LU;
	public tk2dSpriteAnimator hammerAni;

	public GameObject sevenHelpInfo;
	public GameObject bombHelpInfo;
	
	/// <summary>
	/// Indexed by (int)ConstData.DIR and filled through UpdateNeighbours. Entries stay null until
	/// set, and the indexer returns them as they are.
	/// </summary>
	private BoardTile[]	neighbours = new BoardTile[6];
	private Tweener hammerTweener;

	[HideInInspector]
	public tk2dSpriteAnimator moveAni;

	/// <summary>
	/// True while this tile is blinking as a hammer target. When a bomb tile is emptied with this
	/// flag set, SetTile skips the x3 effect. SetTile, Reset and BlinkBlock(false) clear it.
	/// </summary>
	private bool useHammer;

	public GameObject bombObj;
	
	public tk2dSprite[] warnings;
	public tk2dTextMesh bombCountTxT;
	public GameObject removeParticle;
	
	private bool isHaveBomb;
	public bool CanPlaceBlock
	{
		get { return this.Type == TYPE.EMPTY; }
	}

	/// <summary>
	/// -1 means no counter. UpdateBombCountDown clamps it at 0 and never lets it go below.
	/// </summary>
	private int bombCountDown = -1;

	public Point PT { get; set; }

	public int Index { get; set; }

	public bool IsHaveBomb
	{
		get
		{
			return isHaveBomb;
		}
	}

	public int BombCountDown
	{
		get
		{
			return bombCountDown;
		}
	}

	public bool IsHiddenTile
	{
		get { return Type == TYPE.HIDDEN; }
	}

	public GameObject x3Effect;
	public tk2dSprite x3Glow;
	
	public BoardTile this[ConstData.DIR d]
	{
		get { return this.neighbours[(int)d]; }
	}

	/// <summary>
	/// SetTile shows the image and text only for numbers 1 to 6, so both are forced on afterwards
	/// whatever the number is.
	/// </summary>
	public void PlaceBlock(TYPE _type)
	{
		this.SetTile(_type);
		
		this.SetActualTileActive(true);
		this.SetNumberTextActive(true);
	}

	public void SetActualTileActive(bool _active)
	{
		this.tileImg.gameObject.SetActive(_active);
	}

	public void SetActualTile7Active(bool _active)
	{
		if(tile7 != null)
		{
			this.tile7.gameObject.SetActive(_active);
		}
	}

	/// <summary>
	/// For any type other than EMPTY, the pad is tinted with colors[Type - 1]. For EMPTY the pad
	/// keeps whatever colour it already had.
	/// </summary>
	public void SetPadActive(ConstData.DIR dir, bool _active)
	{
		switch(dir)
		{
		case ConstData.DIR.RU:
			this.pad_LD.gameObject.SetActive(_active);
			if(Type != TYPE.EMPTY)
			{
				pad_LD.GetComponent<tk2dSprite>().color = ConstData.colors[(int)Type - 1];
			}
			break;
		case ConstData.DIR.R:
			this.pad_L.gameObject.SetActive(_active);
			if(Type != TYPE.EMPTY)
			{
				this.pad_L.GetComponent<tk2dSprite>().color = ConstData.colors[(int)Type - 1];
			}
			break;
		case ConstData.DIR.RD:
			this.pad_LU.gameObject.SetActive(_active);
			if(Type != TYPE.EMPTY)
			{
				this.pad_LU.GetComponent<tk2dSprite>().color = ConstData.colors[(int)Type - 1];
			}
			break;
		case ConstData.DIR.LD:
			this.pad_RU.gameObject.SetActive(_active);
			if(Type != TYPE.EMPTY)
			{
				this.pad_RU.GetComponent<tk2dSprite>().color = ConstData.colors[(int)Type - 1];
			}
			break;
		case ConstData.DIR.L:
			this.pad_R.gameObject.SetActive(_active);
			if(Type != TYPE.EMPTY)
			{
				this.pad_R.GetComponent<tk2dSprite>().color = ConstData.colors[(int)Type - 1];
			}
			break;
		case ConstData.DIR.LU:
			this.pad_RD.gameObject.SetActive(_active);
			if(Type != TYPE.EMPTY)
			{
				this.pad_RD.GetComponent<tk2dSprite>().color = ConstData.colors[(int)Type - 1];
			}
			break;
		}
	}

	public void SetNumberTextActive(bool _active)
	{
		this.numberText.gameObject.SetActive(_active);
	}

	/// <summary>
	/// Completing the earlier tween with the same string id snaps the tile to that tween's end
	/// before the new 0.5 s path starts. oParms needs at least four entries, because the first four
	/// are handed to the callback.
	/// </summary>
	public Tweener AnimateRotation(Vector3[] path, TweenDelegate.TweenCallbackWParms callback, params object[] oParms)
	{
		string animationID = string.Format("rotation{0}", transform.GetInstanceID());
		HOTween.Complete(animationID);

		TweenParms parms = new TweenParms()
			.Prop("localPosition", new PlugVector3Path(path, EaseType.EaseInOutQuad))
				.Id(animationID)
				.Ease(EaseType.EaseInOutQuad)
				.OnComplete(callback,
						oParms[0],
						oParms[1],
						oParms[2],
						oParms[3]);

		return HOTween.To(transform, 0.5f, parms);
	}

	/// <summary>
	/// Fades the explode image to alpha 0 over 0.5 s. The image is shown when the tween starts, and
	/// ResetExplodeImg hides it and restores opaque white, so the next run starts fully visible.
	/// </summary>
	public Tweener AnimateExplodeMAX()
	{
		int aniGUID = explodeImg.transform.GetInstanceID();

		HOTween.Complete(aniGUID);

		Color EndEffectColor = explodeImg.color;
		EndEffectColor.a = 0.0f;

		TweenParms parms = new TweenParms()
			.Prop("color", EndEffectColor)
				.IntId(aniGUID)
				.Ease(EaseType.EaseInQuad)
				.OnStart(() =>
				{
					explodeImg.gameObject.SetActive(true);
				})
				.OnComplete(() =>
				{
					ResetExplodeImg();
				});

		return HOTween.To(explodeImg, 0.5f, parms);
	}

	/// <summary>
	/// Moves animationImg by (-4, +3) over 0.3 s. At the start it also takes a Fireworks object
	/// from the pool and places it at this tile, nudged by (+0.3, -0.3) with z set to -10. On
	/// completion, ResetAnimationImg puts the image back at the centre.
	/// </summary>
	public Tweener AnimateAfterExplode5()
	{
		int aniGUID = animationImg.transform.GetInstanceID();

		HOTween.Complete(aniGUID);

		Vector3 Effect7Position = animationImg.transform.localPosition;
		Vector3 EndEffect7Position = new Vector3(Effect7Position.x - 4.0f, Effect7Position.y + 3.0f, animationImg.transform.localPosition.z);
		
		
		TweenParms parms = new TweenParms()
			.Prop("localPosition", EndEffect7Position)
				.Ease(EaseType.EaseInExpo).IntId(aniGUID)
					.OnStart(() =>
					{
						animationImg.gameObject.SetActive(true);
						
						GameObject fireworksObj = BMPool.GetItem("Fireworks");
						fireworksObj.transform.position = transform.position;
						
						Fireworks fireworks = fireworksObj.GetComponent<Fireworks>();
						fireworks.SetColor2(Color.white);
						
						
						Vector3 ne = fireworksObj.transform.localPosition;
						ne.x += 0.3f;
						ne.y -= 0.3f;
						ne.z = -10;
						
						fireworksObj.transform.localPosition = ne;
					})
						.OnComplete(() =>
						{
							ResetAnimationImg();
						});
		
		return HOTween.To(animationImg.transform, 0.3f, parms);
	}

	/// <summary>
	/// Shifts the position 2 units toward dir. R and L change only x, while the diagonals change
	/// both axes, so RU takes (0, 0) to (2, 2) and LD takes it to (-2, -2).
	/// </summary>
	private void CalcExplodeAnimationDistance(ConstData.DIR dir, ref Vector3 targetPos)
	{
		float offset = 2.0f;

		switch(dir)
		{
		case ConstData.DIR.RU:
			targetPos.x += offset;
			targetPos.y += offset;
			break;
		case ConstData.DIR.R:
			targetPos.x += offset;
			break;
		case ConstData.DIR.RD:
			targetPos.x += offset;
			targetPos.y -= offset;
			break;
		case ConstData.DIR.LD:
			targetPos.x -= offset;
			targetPos.y -= offset;
			break;
		case ConstData.DIR.L:
			targetPos.x -= offset;
			break;
		case ConstData.DIR.LU:
			targetPos.x -= offset;
			targetPos.y += offset;
			break;
		}
	}

	/// <summary>
	/// Slides the tile image 2 units toward dir over 0.15 s. Nothing here moves it back;
	/// ResetBlockImg restores its position.
	/// </summary>
	public Tweener AnimateAfterExplode6(ConstData.DIR dir, float delay = 0.0f)
	{
		int aniGUID = tileImg.transform.GetInstanceID();
		
		HOTween.Complete(aniGUID);
		
		Vector3 EffectPosition = tileImg.transform.localPosition;
		CalcExplodeAnimationDistance(dir, ref EffectPosition);
		
		
		TweenParms parms = new TweenParms()
			.Prop("localPosition", EffectPosition)
				.Ease(EaseType.EaseInExpo).IntId(aniGUID);
		
		
		return HOTween.To(tileImg.transform, 0.15f, parms);
	}

	/// <summary>
	/// Same 2-unit, 0.15 s slide as the tile image, applied to the number text. ResetBlockImg
	/// restores it.
	/// </summary>
	public Tweener AnimateAfterExplode7(ConstData.DIR dir, float delay = 0.0f)
	{
		int aniGUID = numberText.transform.GetInstanceID();
		
		HOTween.Complete(aniGUID);
		
		Vector3 NumEffectPosition = numberText.transform.localPosition;
		CalcExplodeAnimationDistance(dir, ref NumEffectPosition);

		TweenParms parms = new TweenParms()
			.Prop("localPosition", NumEffectPosition)
				.Ease(EaseType.EaseInExpo).IntId(aniGUID);
		
		return HOTween.To(numberText.transform, 0.15f, parms);
	}

	/// <summary>
	/// First jumps animationImg 2 units toward dir, then flies it to (-13, 10), keeping its z. At
	/// the start it spins the image, spawns fireworks and empties the tile through SetTile, which
	/// also clears any bomb. ResetBlockImg then undoes every offset from effects 6, 7 and 8.
	/// </summary>
	public Tweener AnimateAfterExplode8(ConstData.DIR dir, bool isEffectFor = false)
	{
		int aniGUID = animationImg.transform.GetInstanceID();
		
		HOTween.Complete(aniGUID);
		
		Vector3 targetPosition = new Vector3(-13, 10, 0);
		
		Vector3 startPosition = animationImg.transform.localPosition;
		CalcExplodeAnimationDistance(dir, ref startPosition);
		// The image jumps to the offset start position here, before the tween begins.
		animationImg.transform.localPosition = startPosition;
		
		
		TweenParms parms = new TweenParms()
			.Prop("localPosition", new Vector3(targetPosition.x, targetPosition.y, startPosition.z))
				.Ease(EaseType.EaseInExpo).IntId(aniGUID)
					.OnStart(() =>
					{
						animationImg.gameObject.SetActive(true);

						animationImg.gameObject.Rotate(UnityEngine.Random.Range(0, 2) == 0 ? -720.0f : 720.0f, 2.0f);
						
						GameObject fireworksObj = BMPool.GetItem("Fireworks");
						fireworksObj.transform.position = animationImg.transform.position;
						
						Fireworks fireworks = fireworksObj.GetComponent<Fireworks>();
						fireworks.SetColor2(Color.white);
						
						
						Vector3 ne = fireworksObj.transform.localPosition;
						ne.x += 0.3f;
						ne.y -= 0.3f;
						ne.z = -10;
						
						fireworksObj.transform.localPosition = ne;
						
						SetTile(TYPE.EMPTY, isEffectFor);
					})
						.OnComplete(() =>
					    {
							ResetBlockImg();
						});

		
		return HOTween.To(animationImg.transform, 0.3f, parms);
	}

	/// <summary>
	/// Plays NewHorizontal3, or NewHorizontal2 when finishing, tinted with the tile colour.
	/// OnMoveAniComplete hides the animator when the clip ends. The static pad on that side is
	/// hidden so it does not overlap the clip.
	/// </summary>
	private void AnimateMerge(tk2dSpriteAnimator moveAni, tk2dSprite pad, bool isFinish = false)
	{
		string actionName = "NewHorizontal3";

		if(isFinish)
		{
			actionName = "NewHorizontal2";
		}

		moveAni.gameObject.SetActive(true);

		if(Type != TYPE.EMPTY)
		{
			moveAni.GetComponent<tk2dSprite>().color = ConstData.colors[(int)Type - 1];
		}

		moveAni.Play(actionName);
		moveAni.AnimationCompleted = OnMoveAniComplete;

		if(pad.gameObject.activeSelf)
		{
			pad.gameObject.SetActive(false);
		}
	}

	public void AnimateMergeSource(ConstData.DIR dir, bool isFinish = false)
	{
		switch(dir)
		{
		case ConstData.DIR.RU:
			AnimateMerge(moveAni_LD, pad_LD, isFinish);
			
			break;
		case ConstData.DIR.R:
			AnimateMerge(moveAni_L, pad_L, isFinish);
			
			break;
		case ConstData.DIR.RD:
			AnimateMerge(moveAni_LU, pad_LU, isFinish);
			
			break;
		case ConstData.DIR.LD:
			AnimateMerge(moveAni_RU, pad_RU, isFinish);
			
			break;
		case ConstData.DIR.L:
			AnimateMerge(moveAni_R, pad_R, isFinish);
			
			break;
		case ConstData.DIR.LU:
			AnimateMerge(moveAni_RD, pad_RD, isFinish);
			
			break;
		}
		
		numberText.gameObject.SetActive(false);
	}

	/// <summary>
	/// Hides the block and plays Merge2, returning the clip length so the caller can wait for it.
	/// The clip starts tinted with colors[Type - 2] and OnMergeAniTrigger switches it to
	/// colors[Type - 1]. For example, with Type 3 the clip starts in colors[1] and changes to
	/// colors[2] partway through.
	/// </summary>
	public float AnimateMergeResult()
	{
		tileImg.gameObject.SetActive(false);
		SetNumberTextActive(false);

		mergeAni.gameObject.SetActive(true);
		mergeAni.GetComponent<tk2dSprite>().color = ConstData.colors[(int)Type - 2];
		mergeAni.Stop();
		mergeAni.Play("Merge2");
		mergeAni.AnimationCompleted = OnMergeAniComplete;
		mergeAni.AnimationEventTriggered = OnMergeAniTrigger;

		return mergeAni.ClipTimeSeconds;
	}

	public void ShowShadow(BlockTile b)
	{
		Color shadowColor = ConstData.colors[(int)b.Type - 1];
		// Alpha 100/255, about 0.39, makes the preview of the block semi-transparent.
		shadowColor.a = 100.0f / 255.0f;
		shadowImg.color = shadowColor;
		shadowImg.gameObject.SetActive(true);
	}

	public void HideShadow()
	{
		shadowImg.gameObject.SetActive(false);
	}
	
	private void OnMergeAniComplete(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip aniClip)
	{
		mergeAni.gameObject.SetActive(false);
	}
	
	private void OnMoveAniComplete(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip aniClip)
	{
		animator.gameObject.SetActive(false);
	}
	
	private void OnHammerAniComplete(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip aniClip)
	{
		hammerAni.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Frame-6 events switch the tint to the current type. Frame-18 events do nothing, and any
	/// other event frame shows the tile and number again.
	/// </summary>
	private void OnMergeAniTrigger(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip aniClip, int frame)
	{
		int count = aniClip.frames.Length;
		
		Debugger.Assert(frame < count);
		
		if(frame < count && frame == 6)
		{
			// The tint changes only when Type - 1 is a valid index into colors.
			if((int)Type - 1 < ConstData.colors.Length)
			{
				mergeAni.GetComponent<tk2dSprite>().color = ConstData.colors[(int)Type - 1];
			}
		}
		else if(!(frame < count && frame == 18))
		{
			tileImg.gameObject.SetActive(true);
			SetNumberTextActive(true);
		}
	}

	private void ResetAnimationImg()
	{
		animationImg.gameObject.SetActive(false);
		// z of -0.1 matches the rest position used by ResetBlockImg.
		animationImg.transform.localPosition = new Vector3(0.0f, 0.0f, -0.1f);
	}

	public void ResetExplodeImg()
	{
		explodeImg.gameObject.SetActive(false);
		
		explodeImg.color = Color.white;
	}

	/// <summary>
	/// Ignored while the hammer mark is shown. If the first-time hint is visible, a click records
	/// that it was seen, saves, and hides it. The popup is opened unless that same popup is already
	/// the current one.
	/// </summary>
	private void OnClickSeven()
	{
		if(hammerImg.gameObject.activeSelf)
		{
			return;
		}

		BMSoundHelper.Play("button_popup", false);

		if(sevenHelpInfo.activeSelf)
		{
			DataContainer<Root>.Data.gameData.record.isSawSevenHelpPopup = true;
			DataContainer<Root>.Data.gameData.SaveContext();

			sevenHelpInfo.SetActive(false);
		}

		if(!Scene.IsPopupOpen() || Scene.CurrentPopupName() != "SevenHelpPopup")
		{
			Scene.ShowPopup("SevenHelpPopup");
		}
	}

	/// <summary>
	/// Follows the same rules as OnClickSeven, but opens the popup only while this tile has a bomb.
	/// </summary>
	private void OnClickBomb()
	{
		if(hammerImg.gameObject.activeSelf)
		{
			return;
		}

		BMSoundHelper.Play("button_popup", false);

		if(bombHelpInfo.activeSelf)
		{
			DataContainer<Root>.Data.gameData.record.isSawBombHelpPopup = true;
			DataContainer<Root>.Data.gameData.SaveContext();
			
			bombHelpInfo.SetActive(false);
		}

		if(IsHaveBomb)
		{
			if(!Scene.IsPopupOpen() || Scene.CurrentPopupName() != "BombHelpPopup")
			{
				Scene.ShowPopup("BombHelpPopup");
			}
		}
	}

	/// <summary>
	/// Restores everything the explosion effects 6, 7 and 8 moved or rotated. The number text's
	/// rest position sits 0.156 units below centre.
	/// </summary>
	public void ResetBlockImg()
	{
		tileImg.transform.localPosition = new Vector3(0.0f, 0.0f, -0.1f); 
		numberText.transform.localPosition = new Vector3(0.0f, -0.156f, -1.1f);
		animationImg.gameObject.SetActive(false);
		animationImg.transform.localPosition = new Vector3(0.0f, 0.0f, -0.1f);
		animationImg.transform.localRotation = Quaternion.identity;
	}

	public override string ToString()
	{
		return "x : " + PT.x + ", y : " + PT.y + ", type : " + Type;
	}

	public void ActiveTileAndNumber()
	{
		if(Type != TYPE.EMPTY)
		{
			SetActualTileActive(true);
			SetNumberTextActive(true);
		}
	}

	/// <summary>
	/// Hides every pad and animator, then refreshes both help hints from the current type and bomb
	/// state.
	/// </summary>
	public void InitBoardTile()
	{
		pad_RU.gameObject.SetActive(false);
		pad_R.gameObject.SetActive(false);
		pad_RD.gameObject.SetActive(false);
		pad_LD.gameObject.SetActive(false);
		pad_L.gameObject.SetActive(false);
		pad_LU.gameObject.SetActive(false);
		mergeAni.gameObject.SetActive(false);
		moveAni_RU.gameObject.SetActive(false);
		moveAni_R.gameObject.SetActive(false);
		moveAni_RD.gameObject.SetActive(false);
		moveAni_LD.gameObject.SetActive(false);
		moveAni_L.gameObject.SetActive(false);
		moveAni_LU.gameObject.SetActive(false);
		SetSevenHelpInfo();
		SetBombHelpInfo();
	}

	/// <summary>
	/// The first S tile that reaches this method, under the saved record, sets and saves
	/// isFirstSeven and shows the hint. Every later call hides it. SetTile calls this too, so the
	/// hint disappears on the tile's next SetTile.
	/// </summary>
	public void SetSevenHelpInfo()
	{
		if(Type == TYPE.S)
		{
			if(DataContainer<Root>.Data.gameData.record.isFirstSeven)
			{
				sevenHelpInfo.SetActive(false);
			}
			else
			{
				DataContainer<Root>.Data.gameData.record.isFirstSeven = true;
				DataContainer<Root>.Data.gameData.SaveContext();
				sevenHelpInfo.SetActive(true);
			}
		}				
		else
		{
			sevenHelpInfo.SetActive(false);
		}
	}

	/// <summary>
	/// Acts only while a bomb is present. With no bomb, the hint is left as it is, and InitBomb is
	/// what hides it.
	/// </summary>
	public void SetBombHelpInfo()
	{
		if(isHaveBomb)
		{
			if(DataContainer<Root>.Data.gameData.record.isFirstBomb)
			{
				bombHelpInfo.SetActive(false);
			}
			else
			{
				DataContainer<Root>.Data.gameData.record.isFirstBomb = true;
				DataContainer<Root>.Data.gameData.SaveContext();
				bombHelpInfo.SetActive(true);
			}			
		}
	}

	public void UpdateNeighbours(ConstData.DIR d, BoardTile bt)
	{
		this.neighbours[(int)d] = bt;
	}

	/// <summary>
	/// Enabling the SphereCollider on the tile image lets the blinking tile be picked as a hammer
	/// target. StopBlinkAnimation disables it again.
	/// </summary>
	public void BlinkBlock(bool active)
	{
		if(active)
		{
			hammerImg.gameObject.SetActive(true);
			hammerTweener = hammerImg.gameObject.Blink(1.0f);

			tileImg.GetComponent<SphereCollider>().enabled = true;
			useHammer = true;
		}
		else
		{
			useHammer = false;
			StopBlinkAnimation();
		}
	}

	private void StopBlinkAnimation()
	{
		// Killing the blink can leave the mark partly transparent, so alpha is reset to 1 for the
		// next time it is shown.
		if(hammerTweener != null)
		{
			HOTween.Kill(hammerTweener);
			
			hammerTweener = null;
			
			Color ne = hammerImg.color;
			ne.a = 1.0f;
			hammerImg.color = ne;
		}
		
		hammerImg.gameObject.SetActive(false);
		tileImg.GetComponent<SphereCollider>().enabled = false;
	}

	/// <summary>
	/// StopBlinkAnimation does not clear useHammer, so SetTile still sees it as true and skips the
	/// x3 effect for a bomb tile. PlaySceneHandler is then sent ResetHammer with this tile.
	/// </summary>
	public void UseHammer(bool isEffectFor = false)
	{
		BMSoundHelper.Play("hammer", false);

		StopBlinkAnimation();

		hammerAni.gameObject.SetActive(true);
		
		int index = (int)Type - 1;

		// The hammer clip is tinted and played only when Type - 1 indexes colors.
		if(index >= 0 && index <= ConstData.colors.Length - 1)
		{
			hammerAni.GetComponent<tk2dSprite>().color = ConstData.colors[index];
			hammerAni.Stop();
			hammerAni.Play("Hammer");
			hammerAni.AnimationCompleted = OnHammerAniComplete;
		}

		SetTile(TYPE.EMPTY, isEffectFor);
		
		Scene.SendMessage<PlaySceneHandler>("ResetHammer", this);
	}

	/// <summary>
	/// Clears the bomb and undoes AnimateExplosionBomb: each warning mark goes back to scale 1 and
	/// is shown. The count returns to -1 and black text.
	/// </summary>
	public void InitBomb()
	{
		bombObj.SetActive(false);
		bombHelpInfo.SetActive(false);
		
		for(int i=0; i<warnings.Length; i++)
		{
			warnings[i].gameObject.transform.localScale = Vector3.one;
			warnings[i].gameObject.SetActive(true);
		}
		
		bombCountDown = -1;
		isHaveBomb = false;

		bombCountTxT.color = Color.black;
	}
	
	public void Initx3Effect()
	{
		x3Effect.SetActive(false);
	}
	
	/// <summary>
	/// Called on every type change. Clearing a tile that holds a bomb shows the removal particle
	/// and, unless the hammer is in use, plays Animatex3. That runs while Type still holds the old
	/// value, so the glow uses the old colour.
	/// </summary>
	public override void SetTile(TYPE _type, bool isEffectFor = false)
	{
		if(isHaveBomb)
		{
			removeParticle.SetActive(true);
			
			if(!useHammer)
			{
				Animatex3();
			}
		}
		
		Type = _type;
		
		// Only numbers 1 to 6 draw the image and text. For example, Number 7 leaves the text empty
		// and the image hidden, and the S type shows tile7 instead.
		tileImg.gameObject.SetActive(Number > 0 && Number < 7);

		if(tile7 != null)
		{
			tile7.SetActive(_type == TYPE.S);
		}
		
		numberText.text = Number > 0 && Number < 7 ? Number.ToString() : string.Empty;



		// Effects pass isEffectFor so that a tile in the middle of an animation keeps its current
		// scale.
		if(!isEffectFor)
		{
			this.transform.localScale = Vector3.one * ConstData.TILE_SPRITE_SCALE;
		}

		
		// EMPTY and HIDDEN get no tint, so the colour index Type - 1 is used only for other types.
		if(_type != TYPE.EMPTY && _type != TYPE.HIDDEN)
		{

			
			tileImg.color = ConstData.colors[(int)Type - 1];
		}
		
		
		
		
		if(_type == TYPE.HIDDEN && bg != null)
			bg.gameObject.SetActive(false);
		
		if(Number > 0 && Number < 7)
			numberText.gameObject.SetActive(true);
		
		SetSevenHelpInfo();
		
		// Every type change wipes the bomb, so callers must re-arm it afterwards.
		InitBomb();
		
		useHammer = false;
	}
	
	/// <summary>
	/// Arming with isBomb flips the tile to reveal the bomb. The defaults disarm it, which is how
	/// Reset uses it. The count is formatted with at least two digits, so 5 shows as "05" and -1 as
	/// "-01". Counts of 3 or less start red and blinking.
	/// </summary>
	public void SetBomb(int bombCount = -1, bool isBomb = false)
	{
		if(isBomb)
		{
			AnimateAppearBomb();
		}
		else 
		{
			bombObj.SetActive(isBomb);
		}

		isHaveBomb = isBomb;
		bombCountDown = bombCount;
		bombCountTxT.text = string.Format("{0,2:D2}", bombCount);
		removeParticle.SetActive(false);

		if(isBomb && bombCountDown <= BOMB_MARK_ANI_COUNT)
		{
			bombCountTxT.color = Color.red;
			AnimateBombMark();
		}
		else
		{
			bombCountTxT.color = Color.black;
			StopAnimateBombMark();
		}

		SetBombHelpInfo();
	}

	public void SetBombActive(bool isActive)
	{
		bombObj.SetActive(isActive);
	}

	/// <summary>
	/// Arms or disarms the bomb without the flip and without updating the help hint, showing the
	/// bomb at once in place of the number.
	/// </summary>
	public void SetBombNotAnimate(int bombCount = -1, bool isBomb = false)
	{
		if(isBomb)
		{
			numberText.gameObject.SetActive(false);
			bombObj.SetActive(true);
		}
		else 
		{
			bombObj.SetActive(isBomb);
		}
		
		isHaveBomb = isBomb;
		bombCountDown = bombCount;
		bombCountTxT.text = string.Format("{0,2:D2}", bombCount);
		bombCountTxT.color = Color.black;
		removeParticle.SetActive(false);

		if(isBomb && bombCountDown <= BOMB_MARK_ANI_COUNT)
		{
			bombCountTxT.color = Color.red;
			AnimateBombMark();
		}
		else
		{
			bombCountTxT.color = Color.black;
			StopAnimateBombMark();
		}
	}

	/// <summary>
	/// Raises the x3 effect 1.5 units over 1 s. startPos is passed as the completion parameter, so
	/// the effect is hidden and dropped back exactly where it started.
	/// </summary>
	public void Animatex3()
	{
		int aniGUID = x3Effect.transform.GetInstanceID();
		
		Vector3 startPos = new Vector3(x3Effect.transform.localPosition.x, x3Effect.transform.localPosition.y, x3Effect.transform.localPosition.z);
		Vector3 endPos = new Vector3(startPos.x, startPos.y + 1.5f, startPos.z);

		TweenParms parms = new TweenParms()
			.Prop("localPosition", endPos)
				.IntId(aniGUID)
				.Ease(EaseType.Linear)
				.OnComplete((TweenEvent data) => {
					
					if(data.parms != null)
					{
						x3Effect.SetActive(false);
						x3Effect.transform.localPosition = (Vector3)(((object[])(data.parms))[0]);
					}
					
					return;
				}, startPos);
		
		x3Effect.SetActive(true);
		x3Glow.color = ConstData.colors[(int)Type - 1];
		
		HOTween.To(x3Effect.transform, 1.0f, parms);
	}
	
	/// <summary>
	/// Rotates the whole tile to 90 degrees on y over 0.3 s, so it is edge-on. At that point the
	/// number is hidden, the bomb is shown and a spark plays, then the tile rotates back over 0.3
	/// s. Completing the earlier sequence with the same name first avoids two flips fighting over
	/// the rotation.
	/// </summary>
	private void AnimateAppearBomb()
	{
		string sequenceName = string.Format("Appear{0}", bombObj.transform.GetInstanceID());
		HOTween.Complete(sequenceName);
		
		Sequence waitingList = new Sequence(new SequenceParms()
			.Id(sequenceName));
		
		Vector3 endAngle = new Vector3(0.0f, 90.0f, 0.0f);
		
		TweenParms parms = new TweenParms()
			.Prop("localRotation", endAngle)
				.Ease(EaseType.EaseInQuad)
					.OnComplete((TweenEvent data) => 
					{
						if(data.parms != null)
						{
							TextMesh number = (TextMesh)(((object[])(data.parms))[0]);
							number.gameObject.SetActive(false);
							
							GameObject bomb = (GameObject)(((object[])(data.parms))[1]);
							
							bomb.SetActive(true);
							BMSoundHelper.Play("spark", false);
						}
						
						return;
					}, numberText, bombObj);

		waitingList.Append(HOTween.To(transform, 0.3f, parms));
		
		endAngle = Vector3.zero;
		parms = new TweenParms()
			.Prop("localRotation", endAngle)
				.Ease(EaseType.EaseOutQuad);
		
		waitingList.Append(HOTween.To(transform, 0.3f, parms));
		
		waitingList.Play();
	}

	/// <summary>
	/// Decrements the count and clamps it at 0. The blink starts only when the count lands exactly
	/// on 3, but the warning sound plays on every call at 3 or below, including repeated calls at
	/// 0. For example, 4 to 3 starts the blink and the sound, and 0 stays 0 and plays the sound
	/// again.
	/// </summary>
	public void UpdateBombCountDown()
	{
		if(isHaveBomb)
		{
			bombCountDown--;
			
			if(bombCountDown <= 0)
			{
				bombCountDown = 0;
			}
			
			if(bombCountDown == BOMB_MARK_ANI_COUNT)
			{
				AnimateBombMark();
				bombCountTxT.color = Color.red;
			}
			
			if(bombCountDown <= BOMB_MARK_ANI_COUNT)
			{
				BMSoundHelper.Play("ready_explode", false);
			}
			
			bombCountTxT.text = string.Format("{0,2:D2}", bombCountDown);
		}
	}

	/// <summary>
	/// Killing by int id stops any earlier loop before a new one starts. Each mark starts
	/// transparent and fades to white over 0.25 s, starting 0.1 s after the previous one, and the
	/// sequence yoyos forever. With three marks, the last one starts at 0.2 s.
	/// </summary>
	private void AnimateBombMark()
	{
		int aniGUID = bombObj.transform.GetInstanceID();
	
		HOTween.Kill(aniGUID);

		Sequence waitingList = new Sequence(new SequenceParms()
		    .IntId(aniGUID)
				.Loops(-1, LoopType.Yoyo));


		TweenParms parms = new TweenParms()
			.Prop("color", Color.white);

		for(int i=0; i<warnings.Length; i++)
		{
			warnings[i].color = new Color(1.0f, 1.0f, 1.0f, 0.0f);

			waitingList.Insert(i * 0.1f, HOTween.To(warnings[i], 0.25f, parms));
		}

		waitingList.Play();
	}

	/// <summary>
	/// Stops the blink loop and leaves every mark fully transparent.
	/// </summary>
	private void StopAnimateBombMark()
	{
		int aniGUID = bombObj.transform.GetInstanceID();
		
		HOTween.Kill(aniGUID);

		for(int i=0; i<warnings.Length; i++)
		{
			warnings[i].color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
		}
	}

	/// <summary>
	/// True once an armed bomb's count has reached 0. With no bomb it is always false.
	/// </summary>
	public bool IsExplosionBomb()
	{
		if(bombCountDown <= 0 && isHaveBomb)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Stops the blink, kills any earlier explosion sequence, then starts every warning mark at
	/// once from white and plays the explode sound.
	/// </summary>
	public void AnimateExplosionBomb()
	{
		int aniGUID = bombObj.transform.GetInstanceID();
		
		HOTween.Kill(aniGUID);

		string sequenceName = string.Format("explosionbomb{0}", aniGUID);
		HOTween.Kill(sequenceName);

		Sequence waitingList = new Sequence(new SequenceParms()
		                                    .Id(sequenceName));

		for(int i=0; i<warnings.Length; i++)
		{
			warnings[i].color = Color.white;
			Vector3 start = new Vector3(warnings[i].gameObject.transform.localScale.x, 
			                          warnings[i].gameObject.transform.localScale.y, 
			                          warnings[i].gameObject.transform.localScale.z);

			// Each warning mark grows 30 times over 0.7 s and is then hidden; InitBomb puts the
			// scale back to one and shows it again.
			Vector3 end = warnings[i].gameObject.transform.localScale * 30.0f;

			TweenParms parms = new TweenParms()
				.Prop("localScale", end)
					.Ease(EaseType.EaseInQuart)
							.OnComplete((TweenEvent data) => 
							            {
								            if(data.parms != null)
								            {
								              tk2dSprite bombMark = (tk2dSprite)(((object[])(data.parms))[0]);
													  bombMark.gameObject.SetActive(false);
												}
								
												return;
							            }, warnings[i]);
			
			waitingList.Insert(0.0f, HOTween.To(warnings[i].gameObject.transform, 0.7f, parms));
		}

		BMSoundHelper.Play("explode", false);

		waitingList.Play();
	}
	
	/// <summary>
	/// Returns the cell to an empty look with only the background showing. Type is not changed
	/// here. SetBomb() with its defaults disarms the bomb, shows "-01" in black and stops the
	/// blink.
	/// </summary>
	public override void Reset()
	{
		useHammer = false;

		tile7.SetActive(false);
		tileImg.gameObject.SetActive(false);
		tileImg.GetComponent<SphereCollider>().enabled = false;
		numberText.gameObject.SetActive(false);
		bg.gameObject.SetActive(true);
		animationImg.gameObject.SetActive(false);
		explodeImg.gameObject.SetActive(false);
		shadowImg.gameObject.SetActive(false);

		gameObject.SetActive(true);

		SetBomb();
	}
}
