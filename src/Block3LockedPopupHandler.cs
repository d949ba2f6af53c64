/*
 * Sells the unlock of the three-block mode for coins. On entry it shows the price and the player's
 * coin balance. The unlock button either sends a player who is short of coins to the store, or
 * deducts the price, sets the saved unlock flag and closes.
 */
using UnityEngine;
using PriveLio;

public class Block3LockedPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
{
	[SerializeField] Camera cam;
	[SerializeField] GameObject curtain;
	
	public tk2dTextMesh txtCost;
	public tk2dTextMesh txtCoin;
	public int Cost = 2000;	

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
		Scene.ClosePopup("Block3LockedPopup");
	}
	
	/// <summary>
	/// When coins fall short the mode stays locked. The store popup's close callback only refreshes
	/// the balance, so the player must press unlock again.
	/// </summary>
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
		
		Wallet.Gain("coin", -Cost, "3blockmode");
		
		DataContainer<Data.Root>.Data.gameData.record.isUnLock3Block = true;
		DataContainer<Data.Root>.Data.gameData.SaveContext();
		
		Scene.ClosePopup("Block3LockedPopup");
	}

    void OnEscape()
    {
        BMSoundHelper.Play("button");
		Scene.ClosePopup("Block3LockedPopup");
    }

	/// <summary>
	/// Text shrinks only past nine digits, using 0.6 - (digits - 5) * 0.01, so a 10-digit balance
	/// gets scale 0.55.
	/// </summary>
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
            txtCoin.scale = Vector3.one * (0.6f-(digitCount-5)*0.01f);
		}

        // "#,##0" adds thousands separators, e.g. 12345 shows as "12,345", and 0 shows as "0".
        txtCoin.text = string.Format("{0:#,##0}", Wallet.GetItemCount("coin"));
	}
}
