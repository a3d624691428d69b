/*
 * Reads and writes the system clipboard through Unity's GUIUtility copy buffer.
 */
using UnityEngine;

public class Clipboard : MonoBehaviour
{
	public static void Copy(string text)
	{
		GUIUtility.systemCopyBuffer = text;
	}

	public static string Read()
	{
		return GUIUtility.systemCopyBuffer;
	}
}
