using UnityEngine;

public partial class ResManager<T>
{
	/// <summary>
	/// Loads one asset by name under the path GetConfig resolves, and caches it once found.
	/// </summary>
	public static T GetResource(string name)
	{
		if (m_cache.TryGetValue(name, out var res))
			return res;

		if (string.IsNullOrEmpty(m_path))
		{
			m_path = typeof(T).Name == "Sprite" ? "Sprite/" : string.Empty;
		}

		res = Resources.Load<T>(m_path + name);
		if (res != null)
		{
			m_cache[name] = res;
		}

		return res;
	}
}
