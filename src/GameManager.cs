/*
 * Keeps one manager alive across scenes. If the first instance wakes outside scene 0, it reloads
 * scene 0 and destroys itself, and any later duplicates also destroy themselves. Init runs 0.1 s
 * after startup.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    public static GameManager Instance { get; private set; }

	private void Awake()
	{
        if (Instance == null)
		{
			if (SceneManager.GetActiveScene().buildIndex != 0)
			{
				SceneManager.LoadScene(0);
				Destroy(gameObject);
				return;
			}

			Instance = this;
			DontDestroyOnLoad(gameObject);
		}
		else
		{
			Destroy(gameObject);
			return;
		}

		Invoke("Init", 0.1f);
	}

	private void Init()
	{
		AudioManager.PlayBGM("op");
		CsvReader.LoadGame();
	}
}
