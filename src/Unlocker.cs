/*
 * Drives one timed reward box in the lobby; deviceIndex picks which of three save slots (pos0,
 * pos1, pos2) it reads and writes through GameMoneyCtr. The tier buttons spend a box of that tier,
 * store a finish time and the tier, and move the Animator on with triggers. Init restores that
 * state on Start, AbleToOpen moves an enabled slot to its finish state, and OpenDevice rolls the
 * gifts, pays the money and clears the slot. An ad-success event can pull a slot's finish time
 * twelve hours earlier or add a player. The slot-0 instance also grants a once-a-day login gift,
 * and Gift carries each rolled reward to MainLoobyFlow for display.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class Unlocker : MonoBehaviour
{
    /// <summary>
    /// Only 0, 1 and 2 are handled. With any other value, every switch in this class falls through,
    /// so nothing is loaded or saved for the slot.
    /// </summary>
    public int deviceIndex;
    public Animator Device;
    public Button startChooseBtn;
    public Button upDevice01;
    public Button upDevice02;
    public Button upDevice03;
    public Button cancelDecode;
    public Button openBox;
    public SkinnedMeshRenderer box;
    public Material lv0;
    public Material lv1;
    public Material lv2;
    private AudioSource ads;
    public AudioClip open;
    public Transform textShow;

    /// <summary>
    /// The tier of the box in this slot, from 0 to 2. It picks the box material and, in OpenDevice,
    /// how many gifts are rolled (1, 5 or 10).
    /// </summary>
    private int curUnlockLv = 0;
    /// <summary>
    /// Money from the most recent roll in OpenDevice or LoginGift, kept so that ShowOpenGift can
    /// size its particle burst.
    /// </summary>
    private int totalMoney;
    // Start is called before the first frame update
    void Start()
    {
        ads = GetComponent<AudioSource>();
        // Replaces any Animator assigned in the Inspector with the one on this GameObject; every
        // trigger below goes to it.
        Device = GetComponent<Animator>();
        startChooseBtn.onClick.AddListener(() =>
        {
            Device.SetTrigger("UIToType");
        });
        // All three tier buttons follow one pattern. Each takes one box of its tier from the save,
        // shows the tier's material, records the tier, and then calls SetData with a wait of 1, 2
        // or 3 hours.
        upDevice01.onClick.AddListener(() =>
        {
            var data = GameMoneyCtr.getData();
            data.lv0_BoxCount = data.lv0_BoxCount - 1;
            GameMoneyCtr.setData(data);
            box.material = lv0;
            // Must be assigned before SetData below, which copies curUnlockLv into the slot's
            // saved level.
            curUnlockLv = 0;
            Device.SetTrigger("UIToCancel");
            UpDevice(1);
            SetData(1);
        });
        upDevice02.onClick.AddListener(() =>
        {
            var data = GameMoneyCtr.getData();
            data.lv1_BoxCount = data.lv1_BoxCount - 1;
            GameMoneyCtr.setData(data);
            box.material = lv1;
            curUnlockLv = 1;
            Device.SetTrigger("UIToCancel");
            UpDevice(2);
            SetData(2);
        });
        upDevice03.onClick.AddListener(() =>
        {
            var data = GameMoneyCtr.getData();
            data.lv2_BoxCount = data.lv2_BoxCount - 1;
            GameMoneyCtr.setData(data);
            box.material = lv2;
            curUnlockLv = 2;
            Device.SetTrigger("UIToCancel");
            UpDevice(3);
            SetData(3);
        });
        cancelDecode.onClick.AddListener(() =>
        {
            // The payload is this slot's index, the same number PlayADSucess looks for in the
            // ADSucessCallBack payload.
            MessageCenter.Instance.PostEvent(GameLogicEventType.StartPlayAD, deviceIndex);       //deviceIndex = 设备索引          
        });
        openBox.onClick.AddListener(() =>
        {
            OpenDevice();
        });
        // Init runs after the button listeners are attached and before the login check, so a saved
        // box that is still running is shown as soon as the scene starts.
        Init();
        MessageCenter.Instance.AddEventListener(GameLogicEventType.ADSucessCallBack, PlayADSucess);
        // Only the slot-0 instance checks the daily gift, so several Unlockers in one scene grant
        // it once rather than once per slot.
        if (deviceIndex == 0)
        {
            var data = GameMoneyCtr.getData();
            // The day is compared as text: DateTime.Today.ToString() is stored and later compared
            // with Equals. A missing value, a new calendar day, or a change in the culture's date
            // format therefore all count as a first login.
            if (data.lastFreeTime == null || !data.lastFreeTime.Equals(DateTime.Today.ToString()))
            {
                Debug.Log(DateTime.Today.ToString() + "        " + data.lastFreeTime);
                data.lastFreeTime = DateTime.Today.ToString();
                LoginGift();
                textShow.gameObject.SetActive(true);
                data.crossLevelCard++;
                // crossLevelCard goes up by one for each new day and is capped at 100. For
                // example, a saved 100 stays at 100.
                data.crossLevelCard = Mathf.Clamp(data.crossLevelCard, 0, 100);
                MessageCenter.Instance.PostEvent(GameLogicEventType.TodayFirstLogin, null);
            }
            GameMoneyCtr.setData(data);
        }
    }
    void OnDestroy()
    {
        // Detaching here stops MessageCenter from calling PlayADSucess on this object after it is
        // destroyed.
        MessageCenter.Instance.RemoveEventListener(GameLogicEventType.ADSucessCallBack, PlayADSucess);
    }
    /// <summary>
    /// 广告成功调用
    /// </summary>
    /// <param name="args"></param>
    void PlayADSucess(object args)
    {
        // args must be a boxed int, or the cast throws. Values above 10 are player rewards, so 13
        // adds player 3. Values up to 10 are slot indices, and only the Unlocker whose deviceIndex
        // matches acts on them.
        if ((int)args > 10)
        {
            SelectPlayer.AddPlayer((int)args - 10);
        }
        else
        {
            if ((int)args == deviceIndex)
            {
                var data = GameMoneyCtr.getData();
                switch ((int)args)
                {
                    case 0:
                        // The saved time is the finish time written by SetData. Moving it 12 hours
                        // back turns a wait of 1 to 3 hours into a time already passed; for
                        // example, Now + 2h becomes Now − 10h.
                        data.pos0_startTime = DateTime.Parse(data.pos0_startTime).AddHours(-12).ToString();
                        break;
                    case 1:
                        data.pos1_startTime = DateTime.Parse(data.pos1_startTime).AddHours(-12).ToString();
                        break;
                    case 2:
                        data.pos2_startTime = DateTime.Parse(data.pos2_startTime).AddHours(-12).ToString();
                        break;
                }
                GameMoneyCtr.setData(data);
            }
        }
    }
    /// <summary>
    /// Rebuilds the view from saved data. When the slot is enabled, the saved level chooses the
    /// material and curUnlockLv, and then the Animator gets Show and UIStartCancle. A disabled slot
    /// is left in the Animator's default state. A saved level outside 0 to 2 keeps the current
    /// material and tier.
    /// </summary>
    void Init()
    {
        var data = GameMoneyCtr.getData();
        switch (deviceIndex)
        {
            case 0:
                if (data.pos0_unlockEnable)
                {
                    if (data.pos0_unlockLev == 0)
                    {
                        box.material = lv0;
                        curUnlockLv = 0;
                    }
                    if (data.pos0_unlockLev == 1)
                    {
                        box.material = lv1;
                        curUnlockLv = 1;
                    }
                    if (data.pos0_unlockLev == 2)
                    {
                        box.material = lv2;
                        curUnlockLv = 2;
                    }
                    UpDevice(1);
                    Device.SetTrigger("UIStartCancle");
                }
                break;
            case 1:
                if (data.pos1_unlockEnable)
                {
                    if (data.pos1_unlockLev == 0)
                    {
                        box.material = lv0;
                        curUnlockLv = 0;
                    }
                    if (data.pos1_unlockLev == 1)
                    {
                        curUnlockLv = 1;
                        box.material = lv1;
                    }
                    if (data.pos1_unlockLev == 2)
                    {
                        curUnlockLv = 2;
                        box.material = lv2;
                    }
                    UpDevice(1);
                    Device.SetTrigger("UIStartCancle");
                }
                break;
            case 2:
                if (data.pos2_unlockEnable)
                {
                    if (data.pos2_unlockLev == 0)
                    {
                        curUnlockLv = 0;
                        box.material = lv0;
                    }
                    if (data.pos2_unlockLev == 1)
                    {
                        curUnlockLv = 1;
                        box.material = lv1;
                    }
                    if (data.pos2_unlockLev == 2)
                    {
                        curUnlockLv = 2;
                        box.material = lv2;
                    }
                    UpDevice(1);
                    Device.SetTrigger("UIStartCancle");
                }
                break;
        }
    }
    /// <summary>
    /// hours is the wait. The saved value is the finish time, e.g. tier 2 gives Now + 3h. It
    /// is written with ToString and read back with DateTime.Parse, so both depend on the same
    /// culture.
    /// </summary>
    void SetData(float hours)
    {
        var data = GameMoneyCtr.getData();
        switch (deviceIndex)
        {
            case 0:
                // This flag is what makes Init restore the slot and AbleToOpen accept it.
                data.pos0_unlockEnable = true;
                data.pos0_unlockLev = curUnlockLv;
                data.pos0_startTime = DateTime.Now.AddHours(hours).ToString();
                break;
            case 1:
                data.pos1_unlockEnable = true;
                data.pos1_unlockLev = curUnlockLv;
                data.pos1_startTime = DateTime.Now.AddHours(hours).ToString();
                break;
            case 2:
                data.pos2_unlockEnable = true;
                data.pos2_unlockLev = curUnlockLv;
                data.pos2_startTime = DateTime.Now.AddHours(hours).ToString();
                break;
        }
        GameMoneyCtr.setData(data);
    }
    void DisData()
    {
        var data = GameMoneyCtr.getData();
        switch (deviceIndex)
        {
            case 0:
                data.pos0_unlockEnable = false;
                break;
            case 1:
                data.pos1_unlockEnable = false;
                break;
            case 2:
                data.pos2_unlockEnable = false;
                break;
        }
        GameMoneyCtr.setData(data);
    }
    /// <summary>
    /// Checks only the slot's enable flag, not the saved finish time, before firing UIToFinish.
    /// </summary>
    public void AbleToOpen()
    {
        var data = GameMoneyCtr.getData();
        switch (deviceIndex)
        {
            case 0:
                if (data.pos0_unlockEnable)
                {
                    Device.SetTrigger("UIToFinish");

                }
                break;
            case 1:
                if (data.pos1_unlockEnable)
                {
                    Device.SetTrigger("UIToFinish");
                }
                break;
            case 2:
                if (data.pos2_unlockEnable)
                {
                    Device.SetTrigger("UIToFinish");
                }
                break;
        }
    }
    void Update()
    {

    }
    public void UpDevice(int level)
    {
        Device.SetTrigger("Show");
    }
    public void DownDevice()
    {
        // Trigger names are matched by exact string against the Animator's parameters, so
        // "Cloose", "UIStartCancle" and the others must match the controller's spelling.
        Device.SetTrigger("Cloose");
    }
    /// <summary>
    /// The enable flag is cleared on the same data object that later receives the money, so the
    /// reset and the payout reach GameMoneyCtr.setData in one save.
    /// </summary>
    public void OpenDevice()
    {
        textShow.gameObject.SetActive(false);
        var data = GameMoneyCtr.getData();
        switch (deviceIndex)
        {
            case 0:
                data.pos0_unlockEnable = false;
                break;
            case 1:
                data.pos1_unlockEnable = false;
                break;
            case 2:
                data.pos2_unlockEnable = false;
                break;
        }
        // The tier sets the number of rolls: 1 for tier 0, 5 for tier 1 and 10 for tier 2. Each
        // money gift comes from the integer Random.Range(50, 150), so it is between 50 and 149.
        List<Gift> gifts = new List<Gift>();
        switch (curUnlockLv)
        {
            case 0:
                for (int i = 0; i < 1; i++)
                {
                    if (UnityEngine.Random.Range(0f, 1f) > 2f)
                    {
                        int playerIndex = UnityEngine.Random.Range(1, 12);
                        gifts.Add(new Gift()
                        {
                            isPlayer = true,
                            PlayerIndex = playerIndex
                        });
                    }
                    else
                    {
                        int money = UnityEngine.Random.Range(50, 150);
                        gifts.Add(new Gift()
                        {
                            isPlayer = false,
                            Money = money
                        });
                    }
                }
                break;
            case 1:
                for (int i = 0; i < 5; i++)
                {
                    if (UnityEngine.Random.Range(0f, 1f) > 2f)
                    {
                        int playerIndex = UnityEngine.Random.Range(1, 12);
                        gifts.Add(new Gift()
                        {
                            isPlayer = true,
                            PlayerIndex = playerIndex
                        });
                    }
                    else
                    {
                        int money = UnityEngine.Random.Range(50, 150);
                        gifts.Add(new Gift()
                        {
                            isPlayer = false,
                            Money = money
                        });
                    }
                }
                break;
            case 2:
                for (int i = 0; i < 10; i++)
                {
                    if (UnityEngine.Random.Range(0f, 1f) > 2f)
                    {
                        int playerIndex = UnityEngine.Random.Range(1, 12);
                        gifts.Add(new Gift()
                        {
                            isPlayer = true,
                            PlayerIndex = playerIndex
                        });
                    }
                    else
                    {
                        int money = UnityEngine.Random.Range(50, 150);
                        gifts.Add(new Gift() {
                             isPlayer = false,
                              Money = money
                        });
                    }
                }
                break;
        }
        // Reset before summing, so totalMoney holds only this opening. Player gifts are granted
        // immediately through SelectPlayer and add nothing to the total.
        totalMoney = 0;
        foreach (var item in gifts)
        {
            if (item.isPlayer)
            {
                SelectPlayer.AddPlayer(item.PlayerIndex);
            }
            else
            {
                totalMoney += item.Money;
            }
        }
        // The full list, players and money alike, goes to MainLoobyFlow for display; only the
        // summed money is added to the save.
        MainLoobyFlow.Instance.SetShow(gifts);
        data.money += totalMoney;
        GameMoneyCtr.setData(data);
        Money.Instance.DelayShow();

        // Clears any pending UIToFinish so it cannot fire again after the box opens, then queues
        // OpenBox and UIToStart in that order.
        Device.ResetTrigger("UIToFinish");
        Device.SetTrigger("OpenBox");
        Device.SetTrigger("UIToStart");
        // The sound plays through the main camera's AudioSource, so the scene's main camera must
        // carry one.
        Camera.main.GetComponent<AudioSource>().PlayOneShot(open);
    }
    /// <summary>
    /// The burst size scales with totalMoney, using integer division before the float cast. 740
    /// gives 740/50 = 14 particles per cycle over 15 cycles, 300 gives 300/25 = 12 over 10 cycles,
    /// and 120 gives 120/5 = 24 over 5 cycles. Each cycle is 0.1 seconds apart. A total of zero or
    /// less plays nothing.
    /// </summary>
    public void ShowOpenGift()
    {
        Debug.Log("PLAY AD");
        if (totalMoney > 0)
        {
            if (totalMoney > 500)
            {
                // The emission module is a struct handle, but setting a burst through it changes
                // the live particle system, so nothing needs to be assigned back.
                var emi = GetComponentInChildren<ParticleSystem>().emission;
                emi.SetBurst(0, new ParticleSystem.Burst(0f, (float)(totalMoney / 50), 15, 0.1f));

                GetComponentInChildren<ParticleSystem>().Play();
            }
            else if (totalMoney > 200)
            {
                var emi = GetComponentInChildren<ParticleSystem>().emission;
                emi.SetBurst(0, new ParticleSystem.Burst(0f, (float)(totalMoney / 25), 10, 0.1f));

                GetComponentInChildren<ParticleSystem>().Play();
            }
            else
            {
                GetComponentInChildren<ParticleSystem>().emission.SetBurst(0, new ParticleSystem.Burst(0f, (float)(totalMoney / 5), 5, 0.1f));

                GetComponentInChildren<ParticleSystem>().Play();
            }
        }
    }
    /// <summary>
    /// Makes ten rolls, with each money gift between 50 and 149 as in OpenDevice. It leaves the
    /// slot, the Animator and Money.DelayShow untouched, but it does overwrite totalMoney, which
    /// ShowOpenGift reads.
    /// </summary>
    public void LoginGift()
    {
        var data = GameMoneyCtr.getData();
        List<Gift> gifts = new List<Gift>();
        for (int i = 0; i < 10; i++)
        {
            if (UnityEngine.Random.Range(0f, 1f) > 1f)
            {
                int playerIndex = UnityEngine.Random.Range(1, 12);
                gifts.Add(new Gift()
                {
                    isPlayer = true,
                    PlayerIndex = playerIndex
                });
            }
            else
            {
                int money = UnityEngine.Random.Range(50, 150);
                gifts.Add(new Gift()
                {
                    isPlayer = false,
                    Money = money
                });
            }
        }
        totalMoney = 0;
        foreach (var item in gifts)
        {
            if (item.isPlayer)
            {
                SelectPlayer.AddPlayer(item.PlayerIndex);
            }
            else
            {
                totalMoney += item.Money;
            }
        }
        MainLoobyFlow.Instance.SetShow(gifts);
        data.money += totalMoney;
        GameMoneyCtr.setData(data);
        Camera.main.GetComponent<AudioSource>().PlayOneShot(open);

    }
}
/// <summary>
/// A plain reward record. When isPlayer is true, PlayerIndex is the meaningful field and is passed
/// to SelectPlayer.AddPlayer; otherwise Money is summed into the payout.
/// </summary>
public class Gift
{
    public bool isPlayer;
    public int PlayerIndex, Money;
}
