/*
 * Holds a ranked entry's name, score and local-player flag, and adds itself to the static Ranking
 * list on Awake and removes itself on destroy. AddPoints and SetPoints mark the ranking for
 * re-sorting, but Reset zeroes the score without doing so.
 */
using UnityEngine;

namespace Gameplay
{
	public class RankedPlayer : MonoBehaviour
	{
		private string m_name = string.Empty;

		private int m_points;
		private bool m_isLocalPlayer;

		public string Name => m_name;

		public int Points => m_points;

		public bool IsLocalPlayer => m_isLocalPlayer;

		public void Init(string name, bool isLocalPlayer = false)
		{
			m_name = name;
			m_isLocalPlayer = isLocalPlayer;
			m_points = 0;
		}

		public void ChangeName(string _name)
		{
			m_name = _name;
		}

		public string GetName()
		{
			return m_name;
		}

		public void Awake()
		{
			Ranking.RegisterElement(this);
		}

		public void OnDestroy()
		{
			Ranking.DeregisterElement(this);
		}

		public void AddPoints(int points)
		{
			m_points += points;

			Ranking.ScoreChanged();
		}

		public void SetPoints(int points)
		{
			m_points = points;
			Ranking.ScoreChanged();
		}

		public void Reset()
		{
			m_points = 0;
		}
	}
}
