/*
 * A board tile variant with an optional drop shadow. Reset hides its image, number text, the tile7
 * object and the shadow but keeps the tile itself active.
 */
using UnityEngine;

public class BlockTile : Tile
{
	public tk2dSprite dropShadow;	// 드랍섀도우
	
	public void ActiveDropShadow(bool active)
	{
		if (dropShadow != null)
			dropShadow.gameObject.SetActive(active);
	}
	
	public override void Reset()
	{
		tile7.SetActive(false);
		tileImg.gameObject.SetActive(false);
		numberText.gameObject.SetActive(false);
		dropShadow.gameObject.SetActive(false);
		
		gameObject.SetActive(true);
	}
}
