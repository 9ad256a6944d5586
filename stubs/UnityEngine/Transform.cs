// Stand-in for the Unity engine, which is the host of these scripts and is not rebuilt here:
// the Transform, with local values kept and world values computed through its parents.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		private Transform m_parent;
		internal readonly List<Transform> m_children = new List<Transform>();

		public Vector3 localPosition { get; set; }

		public Quaternion localRotation { get; set; } = Quaternion.identity;

		public Vector3 localScale { get; set; } = Vector3.one;

		/// <summary>
		/// Setting the parent keeps the world position and rotation, as Unity's parent setter does.
		/// </summary>
		public Transform parent
		{
			get => m_parent;
			set
			{
				Vector3 worldPosition = position;
				Quaternion worldRotation = rotation;
				m_parent?.m_children.Remove(this);
				m_parent = value;
				m_parent?.m_children.Add(this);
				position = worldPosition;
				rotation = worldRotation;
			}
		}

		public int childCount => m_children.Count;

		public Transform GetChild(int index)
		{
			return m_children[index];
		}

		public Vector3 position
		{
			get => m_parent == null ? localPosition : m_parent.position + m_parent.rotation * Vector3.Scale(m_parent.lossyScale, localPosition);
			set => localPosition = m_parent == null ? value : Vector3.Divide(Quaternion.Inverse(m_parent.rotation) * (value - m_parent.position), m_parent.lossyScale);
		}

		internal Quaternion rotation
		{
			get => m_parent == null ? localRotation : m_parent.rotation * localRotation;
			set => localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value;
		}

		private Vector3 lossyScale => m_parent == null ? localScale : Vector3.Scale(m_parent.lossyScale, localScale);

		public Vector3 up => rotation * new Vector3(0, 1, 0);

		public Vector3 right => rotation * new Vector3(1, 0, 0);

		public Vector3 forward => rotation * new Vector3(0, 0, 1);

		/// <summary>
		/// Turns the forward axis to the point, with the up axis as near worldUp as it can be.
		/// </summary>
		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 direction = worldPosition - position;
			if (direction != Vector3.zero)
			{
				rotation = Quaternion.LookRotation(direction, worldUp);
			}
		}
	}
}
