/*
 * Declares an empty MonoBehaviour with no fields or behaviour of its own.
 */
using UnityEngine;
using FENVIBEX.Common;
using FENVIBEX.Common.TableData;

namespace FENVIBEX.MoM
{
	public class MoM_MonsterSelectedView : MonoBehaviour
	{
		
	}
}
