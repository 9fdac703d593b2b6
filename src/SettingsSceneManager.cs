/*
 * Sends the player to StartScene if it has not run yet; otherwise it unloads unused assets, and
 * its button handlers switch scenes or set the language.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SettingsSceneManager : MonoBehaviour
{
    [SerializeField] private Canvas uiCanvas;

    private void Awake()
    {
        if (!BlitzHelper.startSceneRan)
        {
            SceneManager.LoadScene("StartScene");
            // The return skips unloading assets, because this scene is about to be replaced.
            return;
        }

        Resources.UnloadUnusedAssets();
    }

    public void startGame()
    {
        SceneManager.LoadScene("ConnectionScene");
    }

    public void setLanguage(string langCode)
    {
        Settings.language = langCode;
    }

    public void testBattlePressed()
    {
        SceneManager.LoadScene("TestBattleSetup");
    }
}
