/*
 * Gives a one-time random character reward for winning a level whose scene build index is 10, 20
 * and so on up to 80. While alive it listens for the Win event and checks a per-level PlayerPrefs
 * flag. It then unlocks a random locked character and plays the Show animation.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
public class RandomAddCharacter : MonoBehaviour
{
    private void Start()
    {
        MonoSingleton<MessageCenter>.Instance.AddEventListener(GameLogicEventType.Win, Win);
    }
    private void OnDestroy()
    {
        // Unsubscribing keeps the message hub from calling into a destroyed object.
        MonoSingleton<MessageCenter>.Instance.RemoveEventListener(GameLogicEventType.Win, Win);
    }
    void Win(object data) {
        if (SceneManager.GetActiveScene().buildIndex == 10 || SceneManager.GetActiveScene().buildIndex == 20 || SceneManager.GetActiveScene().buildIndex == 30
            || SceneManager.GetActiveScene().buildIndex == 40 || SceneManager.GetActiveScene().buildIndex == 50 || SceneManager.GetActiveScene().buildIndex == 60
            || SceneManager.GetActiveScene().buildIndex == 70 || SceneManager.GetActiveScene().buildIndex == 80)
        {
            // The key is the prefix plus the build index, e.g. levelReward30; 0 means the reward
            // is not yet claimed.
            if (PlayerPrefs.GetInt("levelReward" + SceneManager.GetActiveScene().buildIndex, 0) == 0)
            {
                if (AddRandomCharacter())
                {
                    // The flag is set only when a character was added, so with every character
                    // unlocked nothing is marked and no animation plays.
                    PlayerPrefs.SetInt("levelReward" + SceneManager.GetActiveScene().buildIndex, 1);
                    GetComponent<Animator>().SetTrigger("Show");
                }

            }
        }
    }
    static bool AddRandomCharacter()
    {
        // Collects ids 1 to 11 whose unlock flags are still false.
        List<int> characterlist = new List<int>();
        GameData gameData = GameMoneyCtr.getData();
        if (!gameData.chr1_Unlock)
            characterlist.Add(1);
        if (!gameData.chr2_Unlock)
            characterlist.Add(2);
        if (!gameData.chr3_Unlock)
            characterlist.Add(3);
        if (!gameData.chr4_Unlock)
            characterlist.Add(4);
        if (!gameData.chr5_Unlock)
            characterlist.Add(5);
        if (!gameData.chr6_Unlock)
            characterlist.Add(6);
        if (!gameData.chr7_Unlock)
            characterlist.Add(7);
        if (!gameData.chr8_Unlock)
            characterlist.Add(8);
        if (!gameData.chr9_Unlock)
            characterlist.Add(9);
        if (!gameData.chr10_Unlock)
            characterlist.Add(10);
        if (!gameData.chr11_Unlock)
            characterlist.Add(11);
        if (characterlist.Count > 0)
        {
            // The integer Random.Range excludes its upper bound, so each listed id is equally
            // likely.
            SelectPlayer.AddPlayer(characterlist[Random.Range(0, characterlist.Count)], 0);
            return true;
        }
        return false;
    }
    void isUnlocked() {
    }
} 
