/*
 * Adds nothing to the common cutscene audio; it only gives it a type here.
 */
using UnityEngine;
using FENVIBEX.Common;

namespace FENVIBEX.MoM
{
	public class MoM_CutsceneAudio : FENVIBEX.Common.CutsceneAudio
	{
	}
}
