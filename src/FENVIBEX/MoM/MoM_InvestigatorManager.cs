using UnityEngine;
using System.Collections.Generic;

namespace FENVIBEX.MoM
{
	/// <summary>
	/// The investigators of the game in play, in party order.
	/// </summary>
	public static class MoM_InvestigatorManager
	{
		private static List<InvestigatorModel> s_investigators;

		public static List<InvestigatorModel> Investigators
		{
			get { return s_investigators; }
		}

		public static void SetInvestigators(List<InvestigatorModel> investigators)
		{
			s_investigators = investigators;
		}

		/// <summary>
		/// Looks in the party first, then in the whole database.
		/// </summary>
		public static InvestigatorModel GetInvestigator(int investigatorId)
		{
			if (s_investigators != null)
			{
				InvestigatorModel found = s_investigators.Find(delegate(InvestigatorModel i) { return i != null && i.Id == investigatorId; });
				if (found != null)
				{
					return found;
				}
			}

			if (MoMDBManager.IsInitialized && MoMDBManager.DB.Investigators != null)
			{
				foreach (InvestigatorModel investigator in MoMDBManager.DB.Investigators)
				{
					if (investigator != null && investigator.Id == investigatorId)
					{
						return investigator;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// A random member of the party, or of every investigator in the database when fromParty
		/// is false. Null when there is none.
		/// </summary>
		public static InvestigatorModel GetRandomInvestigator(bool fromParty)
		{
			List<InvestigatorModel> pool = new List<InvestigatorModel>();
			if (fromParty)
			{
				if (s_investigators != null)
				{
					pool.AddRange(s_investigators);
				}
			}
			else if (MoMDBManager.IsInitialized && MoMDBManager.DB.Investigators != null)
			{
				pool.AddRange(MoMDBManager.DB.Investigators);
			}
			pool.RemoveAll(delegate(InvestigatorModel i) { return i == null; });

			if (pool.Count == 0)
			{
				return null;
			}
			return pool[Random.Range(0, pool.Count)];
		}
	}
}
