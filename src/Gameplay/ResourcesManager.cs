/*
 * Tracks resources that hold long values, keyed by id. Registering a resource reads its saved
 * value through PlayerPrefsExtension under "Resource_" plus the id, defaulting to 0. Add,
 * OverrideValue and a successful Purchase each save the new value, update the dictionary and raise
 * ResourceValueChanged with the id and value. Only the first instance is kept, and later ones
 * destroy themselves.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Gameplay
{
	public class ResourcesManager : MonoBehaviour
	{
		public static Action<string, long> ResourceValueChanged;

		public const string PREFS_RESOURCE = "Resource_";
		private static ResourcesManager s_instance;

		//<resourceId, value>
		[SerializeField]
		private Dictionary<string, long> m_resourcesValues = new Dictionary<string, long>();

		public static void SendResourceValueChanged(string resource, long newValue)
		{
			if (ResourceValueChanged != null)
			{
				ResourceValueChanged(resource, newValue);
			}
		}

		public static ResourcesManager Instance => s_instance;

		public void RegisterResource(string resourceId)
		{
			//Check from PlayerPrefs on register.
			long resource = PlayerPrefsExtension.GetLong(PREFS_RESOURCE + resourceId, 0L);

			// Dictionary.Add throws if the id is already registered, so each resource is
			// registered once.
			m_resourcesValues.Add(resourceId, resource);

			SendResourceValueChanged(resourceId, resource);
		}

		public long GetResource(string resourceId)
		{
			// Reading an unregistered id throws KeyNotFoundException. Add, Purchase and CanAfford
			// index the same way, so RegisterResource must come first.
			return m_resourcesValues[resourceId];
		}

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

		public void Add(string resourceId, long value)
		{
			long resource = m_resourcesValues[resourceId];
			resource += value;

			//Save on persistence level.
			PlayerPrefsExtension.SetLong(PREFS_RESOURCE + resourceId, resource);
			m_resourcesValues[resourceId] = resource;

			SendResourceValueChanged(resourceId, resource);
		}

		public void OverrideValue(string resourceId, long newValue)
		{
			PlayerPrefsExtension.SetLong(PREFS_RESOURCE + resourceId, newValue);
			m_resourcesValues[resourceId] = newValue;

			SendResourceValueChanged(resourceId, newValue);
		}

		public bool Purchase(string resourceId, long cost)
		{
			long resource = m_resourcesValues[resourceId];

			// A cost equal to the balance succeeds and leaves 0. A failed purchase, such as 50
			// against a cost of 80, changes nothing, saves nothing and raises no event.
			if (resource >= cost)
			{
				resource -= cost;
				PlayerPrefsExtension.SetLong(PREFS_RESOURCE + resourceId, resource);
				m_resourcesValues[resourceId] = resource;
				SendResourceValueChanged(resourceId, resource);
				return true;
			}

			return false;
		}

		public bool CanAfford(string resourceId, long cost)
		{
			long resource = m_resourcesValues[resourceId];

			return resource >= cost;
		}
	}
}
