/*
 * Shuffle reorders a list in place through a span over its storage, and partition splits it into
 * lists of chunkSize items, with the last one possibly shorter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

public static class ListExtensions
{
	public static void Shuffle<T>(this List<T> list)
	{
		Random.Shared.Shuffle(CollectionsMarshal.AsSpan(list));
	}

	public static List<List<T>> partition<T>(this List<T> values, int chunkSize)
	{
		return values.Chunk(chunkSize).Select(chunk => chunk.ToList()).ToList();
	}
}
