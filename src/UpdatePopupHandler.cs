/*
 * On entry, the update notice popup shows the app bundle version prefixed with "v.". Escape, close
 * and OK only play the button sound and close it by name.
 */
using UnityEngine;

public class UpdatePopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
{
	[SerializeField] Camera cam;
	[SerializeField] GameObject curtain;
	public tk2dTextMesh versionText;

	void Start()
	{
		// Inspector references are asserted once, when the component starts.
		CheckInspectorMember();
	}

	public void DoDataExchange()
	{
	}

	public void OnEnterPopup(object param)
	{
		versionText.text = string.Format("v.{0}", PriveLio.NativeInterface.GetBundleVersion());
	}

	public void OnLeavePopup()
	{
	}

	void OnEscape()
	{
		BMSoundHelper.Play("button");
		Scene.ClosePopup("UpdatePopup");
	}

	// tk2dButton
	void OnClickClose()
	{
		BMSoundHelper.Play("button");
		Scene.ClosePopup("UpdatePopup");
	}

	// tk2dButton
	void OnClickOk()
	{
		BMSoundHelper.Play("button");
		Scene.ClosePopup("UpdatePopup");
	}

	void CheckInspectorMember()
	{
		PriveLio.Diagnostics.Debugger.Assert(cam != null, "UpdatePopupHandler.cam");
		PriveLio.Diagnostics.Debugger.Assert(curtain != null, "UpdatePopupHandler.curtain");
	}
}
