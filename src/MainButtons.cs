/*
 * Main-menu button handlers. Awake hides the credits and options windows, and the public methods
 * show or hide those windows, load the game scene by name, or quit the application.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainButtons : MonoBehaviour
{
    [SerializeField] GameObject _creditWindow;
    [SerializeField] GameObject _optionsWindow;

    private void Awake()
    {
        _creditWindow.SetActive(false);
        _optionsWindow.SetActive(false);
    }

    public void ExitGame()
    {
        // Application.Quit has no effect inside the editor.
        Application.Quit();
    }

    public void LoadScene()
    {
        SceneManager.LoadScene("GaldeniaScene");
    }

    public void OpenWindowCredit()
    {
        _creditWindow.SetActive(true);
    }

    public void CloseWindowCredit()
    {
        _creditWindow.SetActive(false);
    }

    public void OpenWindowOptions()
    {
        _optionsWindow.SetActive(true);
    }

    public void CloseWindowOptions()
    {
        _optionsWindow.SetActive(false);
    }
}
