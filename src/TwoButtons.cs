/*
 * Button handlers that load either the start scene or the game scene by name.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class TwoButtons : MonoBehaviour
{
    public void ExitLobby()
    {
        SceneManager.LoadScene("StartScene");
    }

    public void LoadScene()
    {
        SceneManager.LoadScene("GaldeniaScene");
    }
}
