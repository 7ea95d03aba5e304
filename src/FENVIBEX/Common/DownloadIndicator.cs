/*
 * Shows a busy indicator each frame while AssetBundleManager reports it is busy, and turns the
 * indicator's tween on and off with it. Separately, 13 seconds after Awake it hides the loading
 * label and shows the downloading label. This label swap runs whether or not the manager is busy.
 */
using UnityEngine;
using FENVIBEX.Common;


namespace FENVIBEX.Common
{
    public class DownloadIndicator : MonoBehaviour
    {
        [SerializeField]
        UIWidget                WidgetIndicator;

        [SerializeField]
        UITweener               Tweener;

        [SerializeField]
        GameObject              LabelLoading;

        [SerializeField]
        GameObject              LabelDownloading;

        float                   startTime;


        #region Unity Lifecycle

        void Awake()
        {
            startTime = Time.time + 13.0f;
        }
        
        void Update()
        {
            bool                show    = AssetBundles.AssetBundleManager.IsBusy;

            if (WidgetIndicator != null)
            {
                // Busy state shows the widget through alpha alone; the GameObject stays active.
                WidgetIndicator.alpha   = show ? 1.0f : 0.0f;
            }

            if (Tweener != null)
            {
                Tweener.enabled = show;
            }

            if (Time.time > startTime)
            {
                if (LabelLoading != null)
                {
                    LabelLoading.SetActive(false);
                }
                if (LabelDownloading != null)
                {
                    LabelDownloading.SetActive(true);
                }
                // Pushes the deadline 999 seconds later so the label swap does not repeat each
                // frame after it first fires.
                startTime += 999.0f;
            }
        }
        #endregion
    }
}
