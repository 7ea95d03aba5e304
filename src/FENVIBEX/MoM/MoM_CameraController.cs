/*
 * Adds nothing to the common camera controller; it only gives it a type here.
 */
using UnityEngine;
using FENVIBEX.Common;

namespace FENVIBEX.MoM
{
	public class MoM_CameraController : FENVIBEX.Common.CameraController
	{
	}
}
