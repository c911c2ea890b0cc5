/*
 * Turns a level button into a scene loader: a click passes the number in its child Text, as a
 * build index, to LevelManager.changeScene.
 */
using UnityEngine;
using UnityEngine.UI;

public class StartGameLevelBtn : MonoBehaviour
{
    Text levelShow;
    // Start is called before the first frame update
    void Start()
    {
        levelShow = GetComponentInChildren<Text>();
        if (levelShow != null)
            levelShow.GetComponent<Button>().onClick.AddListener(() =>
          {
              MonoSingleton<LevelManager>.Instance.changeScene(System.Convert.ToInt32(levelShow.text));
          });
    }
}
