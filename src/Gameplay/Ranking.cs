/*
 * Keeps one static list of RankedPlayer entries, which players add themselves to and remove
 * themselves from. Score changes only set a flag, and the kept instance's LateUpdate then sorts
 * the list once and raises RankingChanged, so several changes in one frame cause one sort and one
 * event. Any later instance destroys itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Gameplay
{
	public class Ranking : MonoBehaviour
	{
		public static Action RankingChanged;

		private static Ranking s_instance;
		private static List<RankedPlayer> s_ranking = new List<RankedPlayer>();

		private bool m_scoreChanged;

		public static void SendRankingChangedEvent()
		{
			if (RankingChanged != null)
			{
				RankingChanged();
			}
		}

		public static Ranking Instance => s_instance;

		public static List<RankedPlayer> RankedPlayers => s_ranking;

		private void Awake()
		{
			if (s_instance == null)
			{
				s_instance = this;
			}
			else
			{
				Destroy(gameObject);
			}
		}

		public static void RegisterElement(RankedPlayer rankedElement)
		{
			if (!s_ranking.Contains(rankedElement))
			{
				s_ranking.Add(rankedElement);

				ScoreChanged();
			}
		}

		public static void DeregisterElement(RankedPlayer rankedElement)
		{
			if (s_ranking.Contains(rankedElement))
			{
				s_ranking.Remove(rankedElement);
			}
		}

		public static void Clear()
		{
			s_ranking.Clear();
		}

		public static void ScoreChanged()
		{
			// Needs a Ranking instance whose Awake has already run, since s_instance is
			// dereferenced here.
			s_instance.m_scoreChanged = true;
		}

		private void LateUpdate()
		{
			if (m_scoreChanged)
			{
				s_ranking.Sort(Compare);

				SendRankingChangedEvent();

				m_scoreChanged = false;
			}
		}

		//Sort based on:
		//1. Points.
		//2. IsLocalPlayer.
		//3. Name.
		public int Compare(RankedPlayer x, RankedPlayer y)
		{
			// The operands are swapped so that higher points sort first. On a tie, the local
			// player goes ahead, and then names sort in descending string order.
			int result = y.Points.CompareTo(x.Points);
			if (result == 0)
			{
				//Same object.
				if (x == y)
				{
					return 0;
				}

				if (x.IsLocalPlayer)
				{
					return -1;
				}

				if (y.IsLocalPlayer)
				{
					return 1;
				}

				return y.Name.CompareTo(x.Name);
			}

			return result;
		}
	}
}
