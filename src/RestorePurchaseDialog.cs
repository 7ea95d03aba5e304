/*
 * Shows a dialog while purchase restoration runs and reports how it ends. Show resets the state,
 * shows the pending text and spinner, tweens the panel in and starts a ten-second timer. The first
 * of RestoreSuccess, RestoreFailed or the timer's ResultTimedOut swaps the spinner for a check or
 * cross icon, colors the status text and marks the restore complete. Hide does nothing until then;
 * afterwards it tweens the panel out and deactivates it.
 */
using System.Collections;
using FENVIBEX.Common;
using UnityEngine;
using UnityEngine.Purchasing;

public class RestorePurchaseDialog : MonoBehaviour
{
    [SerializeField] public TweenAlpha MainAlpha;
    [SerializeField] public TweenScale MainScale;
    [SerializeField] public UISprite Sprite_Loading;
	[SerializeField] public UISprite Sprite_LoadDone;
	[SerializeField] public UILabel StatusText;
    /// <summary>
    /// These are localization keys passed to Localization.Get, not display text.
    /// </summary>
    private const string _restorePending  = "UI_RESTORE_PENDING";
    private const string _restoreSuccess  = "UI_RESTORE_SUCCESS";
    private const string _restoreFailed   = "UI_RESTORE_FAILED";
    private const string _restoreTimeOut  = "UI_RESTORE_TIMEDOUT";
    /// <summary>
    /// Keeps Hide blocked until a result arrives; each Show resets it.
    /// </summary>
    private bool _restoreComplete = false;
    private Coroutine _timeOutCoroutine;
	
	public void Show()
	{
        AudioController.PlaySound(SoundID.UI_Button2);
        _restoreComplete = false;
        gameObject.SetActive(true);
        Sprite_Loading.gameObject.SetActive(true);
        Sprite_LoadDone.gameObject.SetActive(false);
        StatusText.color = Color.white;
        StatusText.text = Localization.Get(_restorePending);
        StartCoroutine(CoroutineShow());
        // The handle is kept so StopTimeOut can cancel only this timer when a real result arrives.
        _timeOutCoroutine = StartCoroutine(CoroutineTimeOut());
    }
	
	private IEnumerator CoroutineShow()
	{
		// start tweening
		MainAlpha.PlayForward();
		yield return StartCoroutine(FENVIBEXTools.CoroutinePlayForward(MainScale));
	}
	
	public void Hide()
	{
        if (!_restoreComplete)
            return;

		// play close sound
        AudioController.PlaySound(SoundID.UI_Button2);

		// start coroutine
		StartCoroutine(CoroutineHide());
	}
	
	private IEnumerator CoroutineHide()
	{
		// start tweening
		MainAlpha.PlayReverse();
		yield return StartCoroutine(FENVIBEXTools.CoroutinePlayReverse(MainScale));

		// disable
		gameObject.SetActive(false);
	}

    public void RestoreFailed(Product p, PurchaseFailureReason error)
    {
        if (gameObject.activeInHierarchy)
        {
            StopTimeOut();
            // Appends the failure reason's integer enum value directly after the localized text.
            StatusText.text = Localization.Get(_restoreFailed) + ((int)error).ToString();
            StatusText.color = Color.red;
            RestoreDone(false);
        }
    }

    /// <summary>
    /// Called from CoroutineTimeOut after ten seconds, so it does not stop the timer itself.
    /// </summary>
    public void ResultTimedOut()
    {
        if (gameObject.activeInHierarchy)
        {
            StatusText.text = Localization.Get(_restoreTimeOut);
            StatusText.color = Color.red;
            RestoreDone(false);
        }
    }

    public void RestoreSuccess(string sku)
    {
        if (gameObject.activeInHierarchy)
        {
            StopTimeOut();
            StatusText.text = Localization.Get(_restoreSuccess);
            StatusText.color = Color.green;
            RestoreDone(true);
            // Also stops the show tween coroutine and any other coroutine started on this
            // component.
            StopAllCoroutines();
        }
        // Runs even when the dialog is inactive and the rest of the result is ignored.
        UserCollectionManager.LoadUserCollection();
    }

    private void StopTimeOut()
    {
        if (_timeOutCoroutine != null)
        {
            StopCoroutine(_timeOutCoroutine);
            _timeOutCoroutine = null;
        }
    }

    private void RestoreDone(bool resultSuccess)
    {
        if(resultSuccess)
            Sprite_LoadDone.spriteName = "Collection_Check";
        else
            Sprite_LoadDone.spriteName = "Collection_X";

        _restoreComplete = true;
        StatusText.gameObject.SetActive(true);
        Sprite_Loading.gameObject.SetActive(false);
        Sprite_LoadDone.gameObject.SetActive(true);
    }

    private IEnumerator CoroutineTimeOut()
    {
        yield return new WaitForSeconds(10.0f);
        ResultTimedOut();
    }
}
