/*
 * Seeds the save data through `GameMoneyCtr`. On `Start`, while the PlayerPrefs key DEBUG is 0, it
 * sets progress, currency, unlock flags and box counts, then stores 1 so this runs once. Each
 * `Update` reloads the data; Insert replaces it with a new `GameData` and Home refills all three
 * box counts to 10.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class DebugShowData : MonoBehaviour
{
    public GameData data;
    // Start is called before the first frame update
    void Start()
    {
        // The default of 0 covers a key that was never written. After seeding it is 1, so later
        // runs keep whatever is saved.
        if (PlayerPrefs.GetInt("DEBUG",0)==0)
        {
           data= GameMoneyCtr.getData();
            data.gameProcess=79;
            data.crossLevelCard = 5; 
            data.money = 90000; 
            data.chr0_Unlock = true; 
            data.chr1_Unlock = true;
            data.chr2_Unlock = false;
            data.chr3_Unlock = true;
            data.chr4_Unlock = true; 
            data.chr5_Unlock = true; 
            data.chr6_Unlock = true; 
            data.chr7_Unlock = false; 
            data.chr8_Unlock = true; 
            data.chr9_Unlock = false; 
            data.chr10_Unlock = true;
            data.chr11_Unlock = true; 
            data.lv0_BoxCount = 10; 
            data.lv1_BoxCount = 10; 
            data.lv2_BoxCount = 10; 
            GameMoneyCtr.setData(data);
           PlayerPrefs.SetInt("DEBUG",1);

        }
      
    }
    // Update is called once per frame
    void Update()
    {
        // Reloaded every frame so the public field shows the current saved data before any key is
        // handled.
        data= GameMoneyCtr.getData();
        if (Input.GetKeyDown(KeyCode.Insert))
        {
            
            // A fresh `GameData` has that type's defaults, so this replaces all saved progress.
            data=new GameData();
            GameMoneyCtr.setData(data);
        }  
        if (Input.GetKeyDown(KeyCode.Home))
        {
            data.lv0_BoxCount = 10; 
            data.lv1_BoxCount = 10; 
            data.lv2_BoxCount = 10; 
            GameMoneyCtr.setData(data);
        }
    }

 
}
