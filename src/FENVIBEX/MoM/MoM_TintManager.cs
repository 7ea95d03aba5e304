using UnityEngine;
using System.Collections.Generic;
using FENVIBEX.Common;

namespace FENVIBEX.MoM
{
	/// <summary>
	/// Tints every registered HUD tinter with the colour of the current phase; a tinter that
	/// registers later gets the current colour too.
	/// </summary>
	public class MoM_TintManager : Manager<MoM_HUDTinter>
	{
		[SerializeField]
		private Color _investigatorTint = Color.green;

		[SerializeField]
		private Color _mythosTint = Color.red;

		private bool _isInvestigatorPhase = true;

		public static void SetTint(bool investigatorPhase)
		{
			MoM_TintManager mgr = s_instance as MoM_TintManager;
			if (mgr == null)
			{
				return;
			}

			mgr._isInvestigatorPhase = investigatorPhase;
			List<MoM_HUDTinter> tinters = FindItems(delegate(MoM_HUDTinter tinter) { return tinter != null; });
			if (tinters != null)
			{
				foreach (MoM_HUDTinter tinter in tinters)
				{
					tinter.Tint = mgr.CurrentTint;
				}
			}
		}

		protected override void OnItemAdded(MoM_HUDTinter item)
		{
			base.OnItemAdded(item);
			if (item != null)
			{
				item.Tint = CurrentTint;
			}
		}

		private Color CurrentTint
		{
			get { return _isInvestigatorPhase ? _investigatorTint : _mythosTint; }
		}
	}
}
