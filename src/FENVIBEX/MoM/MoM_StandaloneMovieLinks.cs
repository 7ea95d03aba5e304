/*
 * Adds nothing to the common movie links; it only gives them a type here.
 */
using UnityEngine;
using FENVIBEX.Common;

namespace FENVIBEX.MoM
{
	public class MoM_StandaloneMovieLinks : FENVIBEX.Common.StandaloneMovieLinks
	{
	}
}
