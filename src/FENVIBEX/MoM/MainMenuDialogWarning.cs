/*
 * Shows a localized warning and fades it in, storing one callback. ShowWarning replaces any
 * earlier callback without calling it. Either button calls the callback at most once, passing true
 * for cancel and false for confirm, then clears it and fades out. Hide reverses the alpha tween
 * and clears IsShowing but never deactivates the object.
 */
using UnityEngine;
using FENVIBEX.Common;

namespace FENVIBEX.MoM
{
    /// <summary>
    /// Displays a modal warning window for the MainMenu. Doesn't wait for user
    /// input, but rather notifies you when the window has been confirmed/canceled.
    /// </summary>
    public class MainMenuDialogWarning : MonoBehaviour
    {
        [SerializeField] private UILabel _labelWarning = null;
        [SerializeField] private TweenAlpha _tweenAlpha = null;

        private bool _isShowing = false;

        public bool IsShowing { get { return _isShowing; } }

        public delegate void FinishedDelegate(bool canceled);
        /// <summary>
        /// Holds the callback for the current warning only; it is cleared after one button press,
        /// so a second click cannot call it again.
        /// </summary>
        protected FinishedDelegate Finished = null;

        public void ShowWarning(string warningKey, FinishedDelegate finishedCallback)
        {
            _isShowing = true;
            Finished = finishedCallback;

            if (_labelWarning != null)
            {
                _labelWarning.text = Localization.Get(warningKey);
            }

            gameObject.SetActive(true);
            if (_tweenAlpha != null)
            {
                FENVIBEXTools.ResetPlayForward(_tweenAlpha);
            }
        }

        public void Hide()
        {
            // Only reverses the fade, so the object stays active after hiding.
            _isShowing = false;

            if (_tweenAlpha != null)
            {
                FENVIBEXTools.ResetPlayReverse(_tweenAlpha);
            }
        }

        public void OnButtonCancel()
        {
            if (Finished != null)
            {
                Finished(true);
                Finished = null;
            }
            Hide();
        }

        public void OnButtonConfirm()
        {
            if (Finished != null)
            {
                Finished(false);
                Finished = null;
            }
            Hide();
        }
    }
}
