using System;
using System.Collections.Generic;
using Core.Utils;
using UnityEngine;

/// <summary>
/// Keeps the chunks of the level, so that each new chunk starts where the last one ends.
/// </summary>
public class ScenarioManager : MonoSingleton<ScenarioManager>
{
	public static Action CleanChunks;

	private List<Chunk> m_chunks = new List<Chunk>();

	/// <summary>
	/// The last kept chunk's position plus its end point, read when asked; zero when there is none.
	/// </summary>
	public static Vector3 NextChunkPosition
	{
		get
		{
			List<Chunk> chunks = Instance.m_chunks;
			if (chunks.Count == 0)
			{
				return Vector3.zero;
			}
			Chunk last = chunks[chunks.Count - 1];
			return last.transform.position + last.EndPoint;
		}
	}

	/// <summary>
	/// Every chunk cleans itself up, and the next chunk starts at zero again.
	/// </summary>
	public static void SendCleanChunksEvent()
	{
		if (CleanChunks != null)
		{
			CleanChunks();
		}
		Instance.m_chunks.Clear();
	}

	protected override void Init()
	{
	}

	public void RegisterChunk(Chunk chunk)
	{
		m_chunks.Add(chunk);
	}
}
