/*
 * Sells the unlock of the bomb-rotation mode for coins, with the same flow as the three-block
 * unlock. It shows the price and balance, then either sends a player who is short of coins to the
 * store, or deducts the price, saves the unlock flag and closes.
 */
using UnityEngine;
using PriveLio;

public class BombRotateLockedPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
{
	[SerializeField] Camera cam;
	[SerializeField] GameObject curtain;

	/// <summary>
	/// Has no initializer, so it is 0 unless set in the Inspector. At 0, any non-negative balance
	/// passes the unlock check.
	/// </summary>
	public int Cost;
	
	public tk2dTextMesh txtCost;
	public tk2dTextMesh txtCoin;
	
	public void DoDataExchange()
	{
	}
	
	public void OnEnterPopup(object param)
	{
		PriveLio.Diagnostics.Debugger.Assert(txtCost != null);
		PriveLio.Diagnostics.Debugger.Assert(txtCoin != null);

		txtCost.text = string.Format("{0}", Cost);
		UpdateCoin();
	}

	public void OnLeavePopup()
	{
	}
	
	void OnClickClose(tk2dUIItem item)
	{
		BMSoundHelper.Play("button");
		Scene.ClosePopup("BombRotateLockedPopup");
	}
	
	void OnClickUnlock(tk2dUIItem item)
	{
		BMSoundHelper.Play("button");
		int have = Wallet.GetItemCount("coin");
		if (have < Cost)
		{
			Scene.ShowPopup("StorePopup", null, (param)=>{
				UpdateCoin();
			});
			return;
		}
		
		Wallet.Gain("coin", -Cost, "bombrotationmode");
		
		DataContainer<Data.Root>.Data.gameData.record.isUnLockBomb = true;
		DataContainer<Data.Root>.Data.gameData.SaveContext();
		
		Scene.ClosePopup("BombRotateLockedPopup");
	}

    void OnEscape()
    {
        BMSoundHelper.Play("button");
		Scene.ClosePopup("BombRotateLockedPopup");
    }

	void UpdateCoin()
	{
		int have = Wallet.GetItemCount("coin");
		int digitCount = have.ToString().Length;
		if(digitCount <= 9)
		{
            txtCoin.scale = Vector3.one * 0.6f;
		}
		else
		{
            // For example, a 10-digit balance gives 0.6 - (10 - 5) * 0.01 = 0.55.
            txtCoin.scale = Vector3.one * (0.6f-(digitCount-5)*0.01f);
		}

        txtCoin.text = string.Format("{0:#,##0}", Wallet.GetItemCount("coin"));
	}
}
