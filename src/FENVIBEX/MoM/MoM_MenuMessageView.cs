/*
 * Item-menu message popup with an extra localized label for discarding.
 */
namespace FENVIBEX.MoM
{
    public class MoM_MenuMessageView : MoM_MessagePopup
    {
        public LocalizedTextNGUI LabelDiscard;
    }
}
