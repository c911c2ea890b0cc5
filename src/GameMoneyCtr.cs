/*
 * Loads the game data from PlayerPrefs once, keeps it in a static cache, and writes it back as
 * JSON under the same key on each save.
 */
using UnityEngine;
static public class GameMoneyCtr
{
    public static GameData dataTemp;
    public static bool isInit;

    /// <summary>
    /// 取出游戏数据
    /// </summary>
    public static GameData getData() {
        // After the first load every caller gets this same object, so changes to it are seen
        // everywhere even before setData.
        if (isInit)
            return dataTemp;
        else
        {
            dataTemp = new GameData();
            string str = PlayerPrefs.GetString("Money","");
            // An empty string means nothing was saved, so fresh data is set up instead of parsed.
            if (str == ""){
                dataTemp.initFirstData();
                isInit = true;
                return dataTemp;
            }
            else {
                Debug.Log(str);
                isInit = true;
                dataTemp = LitJson.JsonMapper.ToObject<GameData>(str);
                return dataTemp;
            }

            
        }
    }

    /// <summary>
    /// 储存游戏数据
    /// </summary>
    public static void setData(GameData data) {
        dataTemp = data;
        Debug.Log(dataTemp.ToString());
        string str =LitJson.JsonMapper.ToJson(dataTemp);
        PlayerPrefs.SetString("Money",str);
    }

}
