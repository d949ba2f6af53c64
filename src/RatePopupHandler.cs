/*
 * Rate prompt: close or escape closes the popup with false. Rate opens the store, records the
 * rating and closes with true.
 */
using PriveLio;
using UnityEngine;
using PriveLio.Diagnostics;

public class RatePopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd {

	[SerializeField]
	private Camera cam;
	[SerializeField]
	private GameObject curtain;

	void Start()
	{
		// Asserts in Start that the camera and curtain were assigned in the inspector.
		CheckInspectorMember();
	}

	public void DoDataExchange() {}

	public void OnEnterPopup( object param ) {
	}

	public void OnLeavePopup()
	{
	}

	void OnEscape()
	{
		BMSoundHelper.Play("button");
		Scene.ClosePopup("RatePopup", false);
	}

	void OnClickClose()
	{
		BMSoundHelper.Play("button");
		Scene.ClosePopup( "RatePopup", false );
	}

	void OnClickRate()
	{
		BMSoundHelper.Play("button");
		PriveLio.Store.UncleBill.OpenStore(null, true);
		// The flag, save and achievement report happen only on the first rating. Later presses
		// still open the store and log the event.
		if (!DataContainer<Data.Root>.Data.gameData.record.rated)
		{
			DataContainer<Data.Root>.Data.gameData.record.rated = true;
			DataContainer<Data.Root>.Data.gameData.SaveContext();
			AchievementHandler.ReportRateAchievement();
		}
		DWATTHelper.logEvent("Rate", new object[]{"1", string.Empty});
		Scene.ClosePopup("RatePopup", true);
	}
	
	void CheckInspectorMember()
	{
		Debugger.Assert(cam != null, "RatePopupHandler.cam");
		Debugger.Assert(curtain != null, "RatePopupHandler.curtain");
	}
}
