using UnityEngine.SceneManagement;

using UnityEngine;


/// <summary>
/// Loads the start scene from its first Update instead of from inside RestartGame, then removes
/// itself.
/// </summary>
public class StartSceneReloadHelper : MonoBehaviour
{
    private int countdown = 1;

	// Use this for initialization
	void Start ()
    {
        countdown = 1;	
	}
	
	// Update is called once per frame
	void Update ()
    {
        if (countdown > 0)
        {
            countdown--;
            // Reaches 0 on the first Update, so the load happens exactly once.
            if (countdown == 0)
            {
                SceneManager.LoadScene("real_start_scene");
        
                GameObject.Destroy(this.gameObject);
            }
        }
	}
}
