/*
 * Start resets the global game status and loads scene 1; end quits the application.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CoverPage : MonoBehaviour
{
    public void On_ClickStartGame()
	{
		GlobalStatus.Init();
		SceneManager.LoadScene(1);
	}

	public void On_ClickEndGame()
	{
		Application.Quit();
	}
}
