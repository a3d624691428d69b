/*
 * Static asset lookup per asset type T; each closed generic type has its own cache and its own
 * path.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class ResManager<T> : MonoBehaviour where T : Object
{
	private static string m_path;

	private static readonly Dictionary<string, T> m_cache = new Dictionary<string, T>();

	public static T GetResource(int id)
	{
		return GetResource(id.ToString());
	}

	public static T[] GetConfig()
	{
		var name = typeof(T).Name;
		if (string.IsNullOrEmpty(m_path))
		{
			// Computed once per T: sprites load from Sprite/, and every other type loads from the
			// Resources root.
			m_path = name == "Sprite" ? "Sprite/" : string.Empty;
		}

		return Resources.LoadAll<T>(m_path);
	}

	public static void ClearCache()
	{
		m_cache.Clear();
	}
}
