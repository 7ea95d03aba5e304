/*
 * Tints one NGUI widget, its own UIWidget unless another is assigned, and registers itself with
 * Manager<MoM_HUDTinter> on Start so all tinters can be reached together.
 */
using UnityEngine;
using FENVIBEX.Common;

namespace FENVIBEX.MoM
{
    [RequireComponent(typeof(UIWidget))]
    public class MoM_HUDTinter : MonoBehaviour
    {
        #region Fields
        [SerializeField]
        private UIWidget _widgetToTint;

        private Color _tint = Color.green;
        #endregion

        #region Properties
        public Color Tint
        {
            get
            {
                return _tint;
            }
            set
            {
                // The widget is written only when the tint changes. Since the field starts out
                // green, assigning green first leaves the widget's own colour in place.
                if (_tint != value)
                {
                    if (_widgetToTint != null)
                    {
                        _widgetToTint.color = value;
                    }
                    _tint = value;
                }
            }
        }
        #endregion

        #region Unity Methods
        private void Awake()
        {
            if (_widgetToTint == null)
            {
                // RequireComponent ensures a UIWidget exists on this object for this fallback.
                _widgetToTint = GetComponent<UIWidget>();
            }
        }

        // Use this for initialization
        private void Start()
        {
            Manager<MoM_HUDTinter>.AddItem(this);
        }
        #endregion
    }
}
