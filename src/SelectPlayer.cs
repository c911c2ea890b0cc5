/*
 * Runs the character selection screen. The player browses twelve characters with NextCtr and
 * LastCtr, and each change goes through UpdateProfile, which shows the model and texts. Through
 * checkDeploey, ChooseLevel and ChooseNormal it also sets up to three deploy buttons and caches
 * per-level prices and ownership in fields. Pressing a deploy button runs SetToPlay, which reads
 * those cached fields to decide whether to charge money and grant one copy through AddPlayer, then
 * saves the choice in PlayerPrefs. Owned copy counts and unlock flags live in the GameData from
 * GameMoneyCtr: CharaterDead removes one copy on each CharacterDead event, and SetCtr places the
 * chosen character when StartGame is posted.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SelectPlayer : MonoBehaviour
{
    public Text ctrName;
    public Text ctrIntrioduce;
    public Text ctrSkill;

    public Button setPlayer0;
    public Button setPlayer1;
    public Button setPlayer2;

    /// <summary>
    /// Roster buttons indexed by character number; Update indexes it from 0 to 11 every frame, so
    /// it needs at least twelve entries.
    /// </summary>
    public Button[] btns;

    public GameObject vcam;
    public Animator trans2;
    /// <summary>
    /// Factor applied to every base price in checkDeploey; with 2, a base price of 200 is shown and
    /// charged as 400.
    /// </summary>
    int multi = 2;
    /// <summary>
    /// Whether at least one copy of each level of the shown character is owned; set by ChooseNormal
    /// and ChooseLevel, and read by SetToPlay to decide whether pressing a deploy button buys a
    /// copy.
    /// </summary>
    bool havelv0Count;
    /// <summary>
    /// Per-level prices cached for the shown character, already multiplied by multi.
    /// </summary>
    private int lv0Price;
    bool havelv1Count;
    private int lv1Price;
    bool havelv2Count;
    private int lv2Price;
    /// <summary>
    /// Shown character, 0 to 11; NextCtr and LastCtr keep it in that range, and SetToPlay saves it
    /// as the last used one.
    /// </summary>
    public int characterIndex;
    /// <summary>
    /// Level 0 to 2 chosen by the last deploy button press, restored from PlayerPrefs at start.
    /// </summary>
    public int characterLevel;
    /// <summary>
    /// curPrice and isBuy are working values; SetToPlay recomputes both from the cached level
    /// fields before it uses them.
    /// </summary>
    private int curPrice;
    private bool isBuy;

    void Start()
    {
        // Restores the last deployed character and level; the 0 defaults select character 0, whose
        // single level is free.
        characterIndex =  PlayerPrefs.GetInt("LAST USE Player", 0);
        characterLevel =  PlayerPrefs.GetInt("LAST USE Player Lev", 0);
        // Each deploy button sets the level first so SetToPlay charges for the right one.
        // UpdateProfile then recounts the owned copies after the purchase, and the level is handed
        // to the player object.
        setPlayer0.onClick.AddListener(delegate ()
        {
            characterLevel = 0;
            SetToPlay();
            UpdateProfile();
            LevelManager.Instance.player.characterLevel = this.characterLevel;
        });
        setPlayer1.onClick.AddListener(delegate ()
        {
            characterLevel = 1;
            SetToPlay();
            UpdateProfile();
            LevelManager.Instance.player.characterLevel = this.characterLevel;
        });
        setPlayer2.onClick.AddListener(delegate ()
        {
            characterLevel = 2;
            SetToPlay();
            UpdateProfile();
            LevelManager.Instance.player.characterLevel = this.characterLevel;
        });
        // Builds the profile for the restored index so the price and ownership fields are filled
        // before any deploy button can be pressed.
        UpdateProfile();
        // A death consumes a copy of the current character and level; game start places it in the
        // level.
        MessageCenter.Instance.AddEventListener(GameLogicEventType.CharacterDead, CharaterDead);
        MessageCenter.Instance.AddEventListener(GameLogicEventType.StartGame, SetCtr);
    }
    /// <summary>
    /// Both handlers are removed so MessageCenter no longer calls into this component once it is
    /// destroyed.
    /// </summary>
    private void OnDestroy()
    {
        MessageCenter.Instance.RemoveEventListener(GameLogicEventType.CharacterDead, CharaterDead);
        MessageCenter.Instance.RemoveEventListener(GameLogicEventType.StartGame, SetCtr);
    }
    /// <summary>
    /// Recolors every frame. The roster button of the shown character, and every text under the
    /// three deploy buttons, take its dieCol color scaled by 1.4 (all four channels, alpha
    /// included); every other roster button goes white.
    /// </summary>
    void Update()
    {
        for (int i = 0; i < 12; i++)
        {
            if (i == characterIndex)
            {
                btns[i].GetComponent<Button>().GetComponent<Image>().color = VEFHandler.Instance.dieCol[characterIndex] * 1.4f;
                foreach (var t in setPlayer0.GetComponentsInChildren<Text>())
                {
                    t.color = VEFHandler.Instance.dieCol[characterIndex] * 1.4f;
                }
                foreach (var t in setPlayer1.GetComponentsInChildren<Text>())
                {
                    t.color = VEFHandler.Instance.dieCol[characterIndex] * 1.4f;
                }
                foreach (var t in setPlayer2.GetComponentsInChildren<Text>())
                {
                    t.color = VEFHandler.Instance.dieCol[characterIndex] * 1.4f;
                }
            }
            else
            {
                btns[i].GetComponent<Button>().GetComponent<Image>().color = Color.white;
            }
        }
    }
    /// <summary>
    /// Deploys the shown character: it blocks raycasts and deactivates this panel, then charges
    /// curPrice and grants a copy when no copy of the chosen level is owned. It also remembers the
    /// choice, saves the data and starts the fade transition.
    /// </summary>
    void SetToPlay()
    {
        GetComponent<CanvasGroup>().blocksRaycasts = false;
        gameObject.SetActive(false);
        
        
        // getData hands out the one cached GameData, so AddPlayer's grant lands in this same object
        // and the final setData keeps it with the money taken.
        GameData data = GameMoneyCtr.getData();

        // Uses the ownership and prices cached by the last checkDeploey. For example, character 1
        // with no level-2 copy gives isBuy true and curPrice 800. For character 0, UpdateProfile
        // zeroes the prices and AddPlayer has no case 0, so nothing is charged or granted.
        if(characterLevel == 0) 
        {
            isBuy = !havelv0Count;
            curPrice = lv0Price;
        }

        if (characterLevel == 1)
        {
            isBuy = !havelv1Count;
            curPrice = lv1Price;
        }

        if (characterLevel == 2)
        {
            isBuy = !havelv2Count;
            curPrice = lv2Price;
        }

        if (isBuy)
        {
            // Affordability is decided earlier, in ChooseNormal, which disables the button when
            // the price exceeds the money at display time.
            data.money -= curPrice;
            AddPlayer(characterIndex, characterLevel);
        }
        
        // Saved so Start reopens on this character and level next time.
        PlayerPrefs.SetInt("LAST USE Player",characterIndex);
        PlayerPrefs.SetInt("LAST USE Player Lev", characterLevel);


        GameMoneyCtr.setData(data);
        trans2.SetTrigger("Fade");

        LevelManager.Instance.player.characterLevel = this.characterLevel;
    }

    /// <summary>
    /// Removes one owned copy of the current character and level and never goes below zero.
    /// Character 0 has no case and is left untouched, and the single-level characters 5, 8, 10 and
    /// 11 ignore the level.
    /// </summary>
    void CharaterDead(object args)
    {
        Debug.Log("DEAD?");
        GameData data = GameMoneyCtr.getData();
        switch (characterIndex)
        {
            case 1:
                if (characterLevel == 0) data.chr1_Count = clampMinus(data.chr1_Count);
                if (characterLevel == 1) data.chr1_1_Count = clampMinus(data.chr1_1_Count);
                if (characterLevel == 2) data.chr1_2_Count = clampMinus(data.chr1_2_Count);
                break;
            case 2:
                if (characterLevel == 0) data.chr2_Count = clampMinus(data.chr2_Count);
                if (characterLevel == 1) data.chr2_1_Count = clampMinus(data.chr2_1_Count);
                if (characterLevel == 2) data.chr2_2_Count = clampMinus(data.chr2_2_Count);
                break;
            case 3:
                if (characterLevel == 0) data.chr3_Count = clampMinus(data.chr3_Count);
                if (characterLevel == 1) data.chr3_1_Count = clampMinus(data.chr3_1_Count);
                if (characterLevel == 2) data.chr3_2_Count = clampMinus(data.chr3_2_Count);
                break;
            case 4:
                if (characterLevel == 0) data.chr4_Count = clampMinus(data.chr4_Count);
                if (characterLevel == 1) data.chr4_1_Count = clampMinus(data.chr4_1_Count);
                if (characterLevel == 2) data.chr4_2_Count = clampMinus(data.chr4_2_Count);
                break;
            case 5:
                data.chr5_Count = clampMinus(data.chr5_Count);
                break;
            case 6:
                if (characterLevel == 0) data.chr6_Count = clampMinus(data.chr6_Count);
                if (characterLevel == 1) data.chr6_1_Count = clampMinus(data.chr6_1_Count);
                if (characterLevel == 2) data.chr6_2_Count = clampMinus(data.chr6_2_Count);
                break;
            case 7:
                if (characterLevel == 0) data.chr7_Count = clampMinus(data.chr7_Count);
                if (characterLevel == 1) data.chr7_1_Count = clampMinus(data.chr7_1_Count);
                if (characterLevel == 2) data.chr7_2_Count = clampMinus(data.chr7_2_Count);
                break;
            case 8:
                data.chr8_Count = clampMinus(data.chr8_Count);
                break;
            case 9:
                if (characterLevel == 0) data.chr9_Count = clampMinus(data.chr9_Count);
                if (characterLevel == 1) data.chr9_1_Count = clampMinus(data.chr9_1_Count);
                if (characterLevel == 2) data.chr9_2_Count = clampMinus(data.chr9_2_Count);
                break;
            case 10:
                data.chr10_Count = clampMinus(data.chr10_Count);
                break;
            case 11:
                data.chr11_Count = clampMinus(data.chr11_Count);
                break;
        }
        GameMoneyCtr.setData(data);
    }
    /// <summary>
    /// Unlocks a character and adds one copy of the given level. On characters 5, 8, 10 and 11 the
    /// level is ignored; on the others, a level outside 0 to 2 only unlocks. Index 0 or an unknown
    /// index changes nothing, but the data is still saved.
    /// </summary>
    public static void AddPlayer(int characterIndex, int characterLevel = 0)
    {
        GameData data = GameMoneyCtr.getData();
        switch (characterIndex)
        {
            case 1:
                if (!data.chr1_Unlock) data.chr1_Unlock = true;
                if (characterLevel == 0) data.chr1_Count++;
                if (characterLevel == 1) data.chr1_1_Count++;
                if (characterLevel == 2) data.chr1_2_Count++;
                break;
            case 2:
                if (!data.chr2_Unlock) data.chr2_Unlock = true;
                if (characterLevel == 0) data.chr2_Count++;
                if (characterLevel == 1) data.chr2_1_Count++;
                if (characterLevel == 2) data.chr2_2_Count++;
                break;
            case 3:
                if (!data.chr3_Unlock) data.chr3_Unlock = true;
                if (characterLevel == 0) data.chr3_Count++;
                if (characterLevel == 1) data.chr3_1_Count++;
                if (characterLevel == 2) data.chr3_2_Count++;
                break;
            case 4:
                if (!data.chr4_Unlock) data.chr4_Unlock = true;
                if (characterLevel == 0) data.chr4_Count++;
                if (characterLevel == 1) data.chr4_1_Count++;
                if (characterLevel == 2) data.chr4_2_Count++;
                break;
            case 5:
                if (!data.chr5_Unlock) data.chr5_Unlock = true;
                data.chr5_Count++;
                break;
            case 6:
                if (!data.chr6_Unlock) data.chr6_Unlock = true;
                if (characterLevel == 0) data.chr6_Count++;
                if (characterLevel == 1) data.chr6_1_Count++;
                if (characterLevel == 2) data.chr6_2_Count++;
                break;
            case 7:
                if (!data.chr7_Unlock) data.chr7_Unlock = true;
                if (characterLevel == 0) data.chr7_Count++;
                if (characterLevel == 1) data.chr7_1_Count++;
                if (characterLevel == 2) data.chr7_2_Count++;
                break;
            case 8:
                if (!data.chr8_Unlock) data.chr8_Unlock = true;
                data.chr8_Count++;
                break;
            case 9:
                if (!data.chr9_Unlock) data.chr9_Unlock = true;
                if (characterLevel == 0) data.chr9_Count++;
                if (characterLevel == 1) data.chr9_1_Count++;
                if (characterLevel == 2) data.chr9_2_Count++;
                break;
            case 10:
                if (!data.chr10_Unlock) data.chr10_Unlock = true;
                data.chr10_Count++;
                break;
            case 11:
                if (!data.chr11_Unlock) data.chr11_Unlock = true;
                data.chr11_Count++;
                break;
        }
        GameMoneyCtr.setData(data);
    }
    /// <summary>
    /// Decrements, then clamps into 0 to 999: 0 gives 0, 5 gives 4, and 1500 gives 999.
    /// </summary>
    int clampMinus(int val)
    {
        val -= 1;
        return Mathf.Clamp(val, 0, 999);
    }
    /// <summary>
    /// StartGame handler: disables the object named "CM vcam1" under LevelManager's first child,
    /// then places the selected character and level at the start. If that object is missing, the
    /// lookup returns null and the chained call throws.
    /// </summary>
    public void SetCtr(object args)
    {

        LevelManager.Instance.transform.GetChild(0).Find("CM vcam1").gameObject.SetActive(false);
        LevelManager.Instance.SetPlayerToStart(characterIndex, characterLevel);
    }
    /// <summary>
    /// Wraps forward: 11 becomes 12 % 12 = 0.
    /// </summary>
    public void NextCtr()
    {
        characterIndex += 1;
        characterIndex %= 12;
        UpdateProfile();
    }
    /// <summary>
    /// Wraps backward: 0 becomes 11.
    /// </summary>
    public void LastCtr()
    {
        characterIndex -= 1;
        if (characterIndex < 0) characterIndex = 11;
        UpdateProfile();
    }
    /// <summary>
    /// Sets up the deploy buttons for the shown character from the saved copy counts. Base prices
    /// are scaled by multi, so character 1 costs 400, 600 and 800 for levels 0, 1 and 2.
    /// </summary>
    public void checkDeploey(){
        GameData data = GameMoneyCtr.getData();
        switch (characterIndex)
        {
            // Character 0 is free: only the first button is shown, and it is always enabled.
            case 0:
                setPlayer0.gameObject.SetActive(true);
                setPlayer1.gameObject.SetActive(false);
                setPlayer2.gameObject.SetActive(false);

                setPlayer0.transform.GetChild(1).GetComponent<Text>().text = "[免费]";
                setPlayer0.GetComponent<Button>().interactable = true;
                break;
            case 1:
                ChooseLevel(data.chr1_Count, data.chr1_1_Count, data.chr1_2_Count, 200 * multi, 300 * multi, 400 * multi);
                break;
            case 2:
                ChooseLevel(data.chr2_Count, data.chr2_1_Count, data.chr2_2_Count, 100 * multi, 150 * multi, 200 * multi);
                break;
            case 3:
                ChooseLevel(data.chr3_Count, data.chr3_1_Count, data.chr3_2_Count, 100 * multi, 150 * multi, 200 * multi);
                break;
            case 4:
                ChooseLevel(data.chr4_Count, data.chr4_1_Count, data.chr4_2_Count, 100 * multi, 200 * multi, 300 * multi);
                break;
            case 5:
                // Single-level characters use only the first button.
                ChooseNormal(data.chr5_Count, 300 * multi,setPlayer0);
                break;
            case 6:
                ChooseLevel(data.chr6_Count, data.chr6_1_Count, data.chr6_2_Count, 100 * multi, 150 * multi, 200 * multi);
                break;
            case 7:
                ChooseLevel(data.chr7_Count, data.chr7_1_Count, data.chr7_2_Count, 100 * multi, 150 * multi, 400 * multi);
                break;
            case 8:
                ChooseNormal(data.chr8_Count, 200 * multi, setPlayer0);
                break;
            case 9:
                ChooseLevel(data.chr9_Count, data.chr9_1_Count, data.chr9_2_Count, 200 * multi, 300 * multi, 400 * multi);
                break;
            case 10:
                ChooseNormal(data.chr10_Count, 200 * multi, setPlayer0);
                break;
            case 11:
                ChooseNormal(data.chr11_Count, 50 * multi, setPlayer0);
                break;
        }
    }
    /// <summary>
    /// Shows roster buttons 1 to 11 according to their unlock flags; button 0 is never hidden here.
    /// The data is written back as it was read.
    /// </summary>
    public void CheckUnLock() {
        GameData d = GameMoneyCtr.getData();

        btns[1].gameObject.SetActive(d.chr1_Unlock);
        btns[2].gameObject.SetActive(d.chr2_Unlock);
        btns[3].gameObject.SetActive(d.chr3_Unlock);
        btns[4].gameObject.SetActive(d.chr4_Unlock);
        btns[5].gameObject.SetActive(d.chr5_Unlock);
        btns[6].gameObject.SetActive(d.chr6_Unlock);
        btns[7].gameObject.SetActive(d.chr7_Unlock);
        btns[8].gameObject.SetActive(d.chr8_Unlock);
        btns[9].gameObject.SetActive(d.chr9_Unlock);
        btns[10].gameObject.SetActive(d.chr10_Unlock);
        btns[11].gameObject.SetActive(d.chr11_Unlock);

        GameMoneyCtr.setData(d);
    }
    /// <summary>
    /// Refreshes the whole panel for characterIndex. CheckUnLock runs first so newly unlocked
    /// entries appear, and every case ends in checkDeploey, which refreshes the cached prices and
    /// ownership that SetToPlay relies on.
    /// </summary>
    public void UpdateProfile()
    {
        CheckUnLock();

        LevelManager.Instance.SetPlayerToShow(characterIndex);
        switch (characterIndex)
        {
            // Character 0 sets no ownership flags; the zeroed prices make any purchase in
            // SetToPlay cost nothing.
            case 0:
                isBuy = false;
                curPrice = 0;
                lv0Price = 0;
                lv1Price = 0;
                lv2Price = 0;

                ctrName.text = "不死小强";
                ctrIntrioduce.text = "传说中的记忆金属\n发条中的不死小强";
                ctrSkill.text = "白给";
                checkDeploey();
                break;
            case 1:
                ctrName.text = "蒸汽狂人";
                ctrIntrioduce.text = "立体机动装置的制造者";
                ctrSkill.text = "二段跳";
                checkDeploey();
                break;
            case 2:
                ctrName.text = "竹蜻蜓";
                ctrIntrioduce.text = "曾经在圣诞夜收到一个\n没有耳朵的蓝猫礼物";
                ctrSkill.text = "跳跃后按住可滑翔";
                checkDeploey();
                break;
            case 3:
                ctrName.text = "时间学徒";
                ctrIntrioduce.text = "时间小恶魔的跟班小弟";
                ctrSkill.text = "整体时间变慢";
                checkDeploey();
                break;
            case 4:
                ctrName.text = "单反爱好者";
                ctrIntrioduce.text = "三代贫穷\n一生落魄";
                ctrSkill.text = "机关速度变慢";
                checkDeploey();
                break;
            case 5:
                ctrName.text = "时间掌控者";
                ctrIntrioduce.text = "一个长着恶魔犄角的闹钟\n使用过的人永远都会迟到";
                ctrSkill.text = "时间静止";
                checkDeploey();
                break;
            case 6:
                ctrName.text = "v8发条";
                ctrIntrioduce.text = "用逮虾三年的钱\n买了一个二手发动机自称v8";
                ctrSkill.text = "冲刺";
                checkDeploey();
                break;
            case 7:
                ctrName.text = "空间跳跃";
                ctrIntrioduce.text = "发条中的失踪人口\n永远不知道它会跳到哪里";
                ctrSkill.text = "闪现";
                checkDeploey();
                break;
            case 8:
                ctrName.text = "轮滑少女";
                ctrIntrioduce.text = "一个极度胆小的极限爱好者";
                ctrSkill.text = "加速移动";
                checkDeploey();
                break;
            case 9:
                ctrName.text = "超能力脑电波";
                ctrIntrioduce.text = "头上的装置用来\n抑制日益增长的超能力";
                ctrSkill.text = "停止附近机关";
                checkDeploey();
                break;
            case 10:
                ctrName.text = "重装坦克";
                ctrIntrioduce.text = "不要被它的外观骗了\n那只是赘肉而已";
                ctrSkill.text = "无视风扇、传送带及冲撞机器人";
                checkDeploey();
                break;
            case 11:
                ctrName.text = "霸者";
                ctrIntrioduce.text = "霸者总是少数\n黑哥一笑，生死难料";
                ctrSkill.text = "机关与自身移动加速";
                checkDeploey();
                break;
        }
    }
    /// <summary>
    /// Sets up btn for one level. It always shows only the first deploy button and hides the other
    /// two, so ChooseLevel must reactivate them afterwards. With owned copies (leftCount &gt; 0) it
    /// shows the remaining count and enables the button. Otherwise it shows the price and enables
    /// the button only when money covers it: price 400 is enabled with 400 money and disabled with
    /// 399.
    /// </summary>
    void ChooseNormal(int leftCount, int price, Button btn)
    {
        setPlayer0.gameObject.SetActive(true);
        setPlayer1.gameObject.SetActive(false);
        setPlayer2.gameObject.SetActive(false);
        // These go into the level-0 fields even when btn is another button; ChooseLevel overwrites
        // them afterwards.
        lv0Price = price;
        havelv0Count = leftCount > 0;
        if (leftCount > 0)
        {
            isBuy = false;
            btn.transform.GetChild(1).GetComponent<Text>().text = "[剩余" + leftCount + "]";
            SetInteractable(true, btn.GetComponent<Button>());
            
        }
        else
        {
            isBuy = true;
            curPrice = price;
            if(curPrice > GameMoneyCtr.getData().money)
            {
                btn.transform.GetChild(1).GetComponent<Text>().text = "[" + price + "发条]";
                SetInteractable(false, btn.GetComponent<Button>());
            }else
            {
                btn.transform.GetChild(1).GetComponent<Text>().text = "[" + price + "发条]";
                SetInteractable(true, btn.GetComponent<Button>());
            }    
        }
    }

    /// <summary>
    /// Runs ChooseNormal for each level, then restores what those calls overwrite. Each call resets
    /// the level-0 fields and hides buttons 1 and 2, so the three prices and ownership flags are
    /// reassigned and all three buttons are reactivated after the calls.
    /// </summary>
    void ChooseLevel(int leftCount_01, int leftCount_02, int leftCount_03,int price_01,int price_02,int price_03)
    {
        ChooseNormal( leftCount_01, price_01, setPlayer0);
        ChooseNormal( leftCount_02, price_02, setPlayer1);
        ChooseNormal( leftCount_03, price_03, setPlayer2);
        lv0Price = price_01;
        lv1Price = price_02;
        lv2Price = price_03;
        havelv0Count = leftCount_01 > 0;
        havelv1Count = leftCount_02 > 0;
        havelv2Count = leftCount_03 > 0;
        setPlayer0.gameObject.SetActive(true);
        setPlayer1.gameObject.SetActive(true);
        setPlayer2.gameObject.SetActive(true);
    }
    /// <summary>
    /// Enables or disables btn and colors its child 0 and child 1 texts with the button's normal or
    /// disabled color; child 1 is the count or price label written by ChooseNormal.
    /// </summary>
    public void SetInteractable(bool actable, Button btn)
    {
        btn.interactable = actable;
        if (actable)
        {
            btn.transform.GetChild(0).GetComponent<Text>().color = btn.colors.normalColor;
            btn.transform.GetChild(1).GetComponent<Text>().color = btn.colors.normalColor;
        }else
        {
            btn.transform.GetChild(0).GetComponent<Text>().color = btn.colors.disabledColor;
            btn.transform.GetChild(1).GetComponent<Text>().color = btn.colors.disabledColor;
        }
    }
}
