/*
 * On Awake, moves the chunk to ScenarioManager.NextChunkPosition, registers it with the manager
 * instance and subscribes to the static CleanChunks event. When that event fires, the chunk
 * unsubscribes and destroys its GameObject. Editor gizmos mark the start in green and EndPoint in
 * yellow.
 */
using UnityEngine;

public class Chunk : MonoBehaviour
{
	[Header("Dont foget  MiniCore > AddChunkDefinitions in the menu bar")]
	[SerializeField]
	private Vector3 m_endPoint;

	[SerializeField]
	private Vector3 m_helperLinesOffset;

	public Vector3 EndPoint => m_endPoint;

	private void Awake()
	{
		transform.position = ScenarioManager.NextChunkPosition;

		ScenarioManager.Instance.RegisterChunk(this);
		ScenarioManager.CleanChunks += HandleCleanChunks;
	}

	private void HandleCleanChunks()
	{
		// Unsubscribing first stops the static event from keeping a reference to the destroyed
		// chunk.
		ScenarioManager.CleanChunks -= HandleCleanChunks;
		Destroy(gameObject);
	}

	private void OnDrawGizmos()
	{
		Gizmos.color = Color.green;
		Gizmos.DrawLine(transform.position - m_helperLinesOffset, transform.position + m_helperLinesOffset);
		Gizmos.DrawWireSphere(Vector3.zero, 1);
		
		Gizmos.color = Color.yellow;
		Gizmos.DrawLine(m_endPoint - m_helperLinesOffset, m_endPoint + m_helperLinesOffset);
		Gizmos.DrawWireSphere(m_endPoint, 1);

		Gizmos.color = Color.red;
		Gizmos.DrawLine(new Vector3(0, 25.5f, 0), new Vector3(100, 25.5f, 0));
	}
}
