using System.Collections;
using FENVIBEX.Common;
using UnityEngine;

namespace FENVIBEX.MoM
{
    /// <summary>
    /// Base behaviour for viewing and interacting with puzzles
    /// </summary>
    public class PuzzleViewBase : MonoBehaviour
    {
        /// <summary>
        /// Prefab to display when a puzzle has been completed
        /// </summary>
        public GameObject PuzzleCompletedPrefab;

        /// <summary>
        /// Label to show the number of total dots
        /// </summary>
        public UILabel LabelTotalMoves;

        /// <summary>
        /// Label to show the number of dots put down
        /// </summary>
        public UILabel LabelCurMoves;

        /// <summary>
        /// Character icon that shows which of the 6 ability stats (Strength, Agility, etc) the puzzle is tied too
        /// </summary>
        public UILabel LabelAbilityType;
        
        public virtual void Show()
        {
            AudioController.PlaySound(SoundID.UI_UISlideIn);
        }

        public virtual void Hide()
        {
            AudioController.PlaySound(SoundID.UI_UISlideOut);
        }


        public delegate void PuzzleClosedDelegate(bool completed);
        /// <summary>
        /// Fires once the view has finished hiding; completed tells whether the puzzle was solved.
        /// </summary>
        public event PuzzleClosedDelegate PuzzleClosed;

        protected void PuzzleClosedEvent(bool completed)
        {
            if (PuzzleClosed != null)
            {
                PuzzleClosed(completed);
            }
        }


        protected void OnPuzzleCompleted()
        {
            StartCoroutine(CoroutineDisplayCompleted());
        }

        /// <summary>
        /// Shows the completed overlay, waits 6 seconds, then hides. Hide is virtual, so subclasses
        /// finish closing and raise PuzzleClosed from there.
        /// </summary>
        IEnumerator CoroutineDisplayCompleted()
        {
            AudioController.PlaySound(SoundID.Puzzles_Complete);
            GameObject go = Instantiate(PuzzleCompletedPrefab);
            Transform t = go.transform;

            t.parent = transform;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            // The overlay goes on the "PuzzleUI" layer, presumably so the puzzle camera draws it.
            go.layer = LayerMask.NameToLayer("PuzzleUI");

            yield return new WaitForSeconds(6f);
            Hide();
        }

        protected void InitializeAbilityType(PuzzleAbilityType abilityType)
        {
            string abilityIcon = string.Empty;

            // Each ability maps to a glyph in the label's icon font. Unknown values fall back to
            // the Will glyph.
            switch (abilityType)
            {
                case PuzzleAbilityType.Strength:
                    abilityIcon = "\uF200";
                    break;
                case PuzzleAbilityType.Agility:
                    abilityIcon = "\uF201";
                    break;
                case PuzzleAbilityType.Observation:
                    abilityIcon = "\uF202";
                    break;
                case PuzzleAbilityType.Lore:
                    abilityIcon = "\uF203";
                    break;
                case PuzzleAbilityType.Influence:
                    abilityIcon = "\uF204";
                    break;
                case PuzzleAbilityType.Will:
                    abilityIcon = "\uF205";
                    break;
                default:
                    abilityIcon = "\uF205";
                    break;

            }
            LabelAbilityType.text = abilityIcon;
        }

        protected virtual void OnMoveCountUpdated(int curMoves, int totalMoves)
        {
            LabelCurMoves.text = curMoves.ToString();
            LabelTotalMoves.text = totalMoves.ToString();
        }
    }
}
