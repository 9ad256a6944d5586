/*
 * Holds one long money balance, loaded through PlayerPrefsExtension under the "Bank" key (default
 * 0) when the first instance wakes; later instances destroy themselves. AddMoney, OverrideMoney
 * and a successful Purchase save the new balance and raise MoneyValueChanged with it.
 */
using System;
using UnityEngine;

namespace Gameplay
{
	public class SimpleBank : MonoBehaviour
	{
		public static Action<long> MoneyValueChanged;

		public const string PREFS_BANK = "Bank";
		private static SimpleBank s_instance;

		private long m_money;

		public static void SendMoneyValueChanged(long newValue)
		{
			if (MoneyValueChanged != null)
			{
				MoneyValueChanged(newValue);
			}
		}

		public static SimpleBank Instance => s_instance;

		public long Money => m_money;

		private void Awake()
		{
			if (s_instance == null)
			{
				s_instance = this;

				//Check from PlayerPrefs on enable.
				m_money = PlayerPrefsExtension.GetLong(PREFS_BANK, 0L);

				// This fires during Awake, so only listeners subscribed before this point hear the
				// loaded balance.
				SendMoneyValueChanged(m_money);
			}
			else
			{
				Destroy(gameObject);
			}
		}

		public void AddMoney(long money)
		{
			m_money += money;

			//Save on persistence level.
			PlayerPrefsExtension.SetLong(PREFS_BANK, m_money);

			SendMoneyValueChanged(m_money);
		}

		public void OverrideMoney(long money)
		{
			m_money = money;
			PlayerPrefsExtension.SetLong(PREFS_BANK, m_money);

			SendMoneyValueChanged(m_money);
		}

		public bool Purchase(long cost)
		{
			// A cost equal to the balance succeeds and leaves 0.
			if (m_money >= cost)
			{
				m_money -= cost;
				PlayerPrefsExtension.SetLong(PREFS_BANK, m_money);
				SendMoneyValueChanged(m_money);
				return true;
			}

			return false;
		}

		public bool CanAfford(long cost)
		{
			return m_money >= cost;
		}
	}
}
