/*
 * On Start, spawns copies of a prefab along every spline-type PatternMovement on the same object.
 * The copies are parented to this transform and placed at evenly spaced curve parameters starting
 * from 0. When facing is enabled, each copy looks along the spline's direction at its point and
 * uses one of this transform's axes as up.
 */
using UnityEngine;

namespace Gameplay
{
	[RequireComponent(typeof(PatternMovement))]
	public class SplinePlacer : MonoBehaviour
	{
		[SerializeField] private GameObject m_objectToSpawn;

		[SerializeField] private bool m_faceDirection;

		[SerializeField] private DirectionVector m_rotationDirection = DirectionVector.UP;

		[SerializeField] private float m_density = 3;

		//Start is called before the first frame update
		private void Start()
		{
			PatternMovement[] patterns = GetComponents<PatternMovement>();
			foreach (PatternMovement pattern in patterns)
			{
				if (pattern.GetPatternType() == PatternMovement.TYPE.SPLINE)
				{
					float stepSize = 0;
					// With a density of 3, the parameters are 0, 1/3 and 2/3, so the end of the
					// spline gets no copy. A density of 2.5 still loops three times, at 0, 0.4 and
					// 0.8.
					float increment = 1f / m_density;

					for (int i = 0; i < m_density; i++)
					{
						Vector3 spawnPos = pattern.GetPoint(stepSize);

						//Spawn the object.
						GameObject spawned = Instantiate(m_objectToSpawn, spawnPos, Quaternion.identity, transform);
						if (m_faceDirection)
						{
							Vector3 upVector = Vector3.zero;
							// The cases mirror PatternMovement.SplineRotation but use this class's
							// own DirectionVector enum.
							switch (m_rotationDirection)
							{
								case DirectionVector.UP:
									upVector = transform.up;
									break;
								case DirectionVector.DOWN:
									upVector = -transform.up;
									break;
								case DirectionVector.LEFT:
									upVector = -transform.right;
									break;
								case DirectionVector.RIGHT:
									upVector = transform.right;
									break;
								case DirectionVector.FORWARD:
									upVector = transform.forward;
									break;
								case DirectionVector.BACKWARD:
									upVector = -transform.forward;
									break;
							}

							spawned.transform.LookAt(
								spawnPos + pattern.GetDirection(stepSize),
								upVector
							);
						}
						
						stepSize += increment;
					}
				}
			}
		}

		public enum DirectionVector
		{
			UP,
			DOWN,
			FORWARD,
			BACKWARD,
			LEFT,
			RIGHT
		}
	}
}
