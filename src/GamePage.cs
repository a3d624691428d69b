/*
 * Runs one stage. Awake shows a blank announcement overlay and defers Init, which loads the
 * stage's data, sets up the laugh and pressure meters, reward thresholds, dice and card areas,
 * then starts NewGame. NewGame plays the act announcement and story, then loops turns: roll the
 * audience intention, draw a hand from the deck, wait for the player, resolve each placed card
 * into laugh and pressure with its skills, offer card rewards at thresholds, and apply the
 * intention's skill. The static IsContinue flag is the handshake between these steps: dialog
 * callbacks and Continue set it, and GetContinue consumes it. AddLaugh and AddPressure end the
 * stage through SettleCoroutine.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GamePage : MonoBehaviour
{
    [SerializeField]
    private CanvasGroup m_announceAlpha;
    [SerializeField]
    private Text m_announceText;
    [SerializeField]
    private Text m_announceTitle;
    [SerializeField]
    private LaughValue m_laughValue;
    [SerializeField]
    private PressureValue m_pressureValue;
    [SerializeField]
    private IntentionDice m_intentionDice;
    [SerializeField]
    private CardSpace m_cardSpace;
    [SerializeField]
    private Transform m_spaceFlyTarget;
    [SerializeField]
    private CardArea m_cardArea;
    [SerializeField]
    private Transform m_cardDeckBtnTrans;
    [SerializeField]
    private Image m_bgImg;
    [SerializeField]
    private Spine.Unity.SkeletonGraphic m_skeleton;
    [SerializeField]
    private GameObject m_shadowObj1;
    [SerializeField]
    private GameObject m_shadowObj2;

    private StageData m_stageData;
    private CardData[] m_handCards;
    private int m_laugh;
    private int m_targetLaugh;
    private int m_pressure;
    private int m_maxPressure;
    private int m_noLaughTurn;
    private int m_noPressureTurn;

    private Coroutine m_mainCoroutine;

    private Dictionary<int, bool> m_rewardDic = new Dictionary<int, bool>();

    public static bool IsBattle;
    public static bool IsContinue;

    public int Laugh => m_laugh;
    public int TargetLaugh => m_targetLaugh;
    public int Pressure => m_pressure;
    public int MaxPressure => m_maxPressure;
    public CardSlotItem[] SpaceSlotItems => m_cardSpace.SlotItems;
    public IntentionDice IntentionDice => m_intentionDice;

    protected void Awake()
    {
        m_announceAlpha.gameObject.SetActive(true);
        m_announceTitle.text = string.Empty;
        m_announceText.text = string.Empty;

        // Init is invoked by name after 0.1 seconds, so renaming Init breaks this call without a
        // compile error.
        Invoke("Init", 0.1f);
    }

    public void Init()
    {
        // Stage data, the bg/{stage} background, the shadows and the music all key off
        // GlobalStatus.Stage; stage 3 gets the second shadow and the drama track.
        m_stageData = CsvReader.GetItem<StageData>(GlobalStatus.Stage);
        m_bgImg.sprite = ResManager<Sprite>.GetResource($"bg/{GlobalStatus.Stage}");

        m_shadowObj1.SetActive(GlobalStatus.Stage < 3);
        m_shadowObj2.SetActive(GlobalStatus.Stage == 3);

        AudioManager.PlayBGM(GlobalStatus.Stage == 3?"drama":"humor");

        m_laugh = 0;
        m_targetLaugh = m_stageData.laughTarget;
        m_laughValue.Init(m_targetLaugh);

        m_pressure = 0;
        // Maximum pressure is fixed at 60 for every stage; only the laugh target comes from stage
        // data.
        m_maxPressure = 60;
        m_pressureValue.Init(m_maxPressure);

        // Five reward thresholds at even fifths of the target, using integer division: target 50
        // gives 10, 20, 30, 40, 50, and target 52 gives the same keys, so the last reward lands
        // below the target. Each flag starts false and flips once when crossed, and a key's
        // position here becomes the reward order passed to SelectCardDialog.
        m_rewardDic = new Dictionary<int, bool>();
        for (int i = 0; i < 5; i++)
        {
            m_rewardDic.Add((m_targetLaugh / 5) * (i + 1), false);
        }

        // Sized for the six dice faces, so the stage may list at most six intention ids; any faces
        // left unfilled stay null.
        IntentionData[] intentionDatas = new IntentionData[6];
        for (int i = 0; i < m_stageData.intentions.Length; i++)
        {
            int id = m_stageData.intentions[i];
            intentionDatas[i] = CsvReader.GetItem<IntentionData>(id);
        }
        m_intentionDice.Init(intentionDatas);

        // The hand buffer holds five cards and the draw loop fills one per card-area slot, so the
        // area is expected to have at most five slots.
        m_cardArea.Init(m_cardDeckBtnTrans.position);
        m_handCards = new CardData[5];

        m_cardSpace.Init();
        // Static flags survive scene reloads, so each new stage or retry resets them here.
        IsBattle = false;
        IsContinue = false;

        StartCoroutine(PlaySpine("idle", true));

        // Kept so SettleCoroutine can stop the turn loop; setting it to null there is what marks
        // the stage as settled.
        m_mainCoroutine = StartCoroutine(NewGame());
    }

    private IEnumerator NewGame()
    {
        // Stage ids 1 to 3 map to an act numeral; any other id leaves the numeral empty.
        string no = m_stageData.id switch
        {
            1 => "一",
            2 => "二",
            3 => "三",
            _ => ""
        };
        m_announceTitle.text = "第" + no + "幕";
        m_announceTitle.color = new Color(1, 1, 1, 0);
        m_announceText.text = m_stageData.name ?? "";
        m_announceText.color = new Color(1, 1, 1, 0);

        // The title fades in, the name follows a second later and holds for three seconds, then
        // the whole overlay fades over one second and is deactivated.
        m_announceTitle.DOFade(1, 1);
        AudioManager.Play("浮现音效");
        yield return new WaitForSeconds(1f);

        m_announceText.DOFade(1, 1);
        yield return new WaitForSeconds(3f);

        yield return m_announceAlpha.DOFade(0, 1).WaitForCompletion();
        m_announceAlpha.gameObject.SetActive(false);

        UIDialog dialog = UIDialog.CreateFromPrefab("StoryDialog");
        dialog.SetText(m_stageData.story);
        // Closing the story sets IsContinue, which the WaitUntil below consumes to start the first
        // turn.
        dialog.SetCloseCallback(() => IsContinue = true);
        dialog.Show();

        yield return new WaitUntil(GetContinue);


        // Each pass is one turn. Nothing breaks out of this loop; it ends only when
        // SettleCoroutine stops the coroutine.
        while (true)
        {
            yield return new WaitForSeconds(1f);

            #region 小丑抽意图
            float duration = 3f;
            // GetIntention picks the face immediately and only animates over the duration, so
            // CurrentData is valid before the spin ends. The wait uses the same duration so the
            // intention is revealed as the dice stops.
            m_intentionDice.GetIntention(duration);
            IntentionData intention = m_intentionDice.CurrentData;

            m_intentionDice.SetText("看起来观众们似乎……");
            yield return new WaitForSeconds(duration);

            m_intentionDice.SetText("观众们似乎想要<color=red>" + intention.name + "</color>\n" + intention.intro);
            #endregion

            #region 小丑抽牌
            // Draws without replacement from a copy of the deck. Remove takes out one matching
            // entry, so duplicate deck cards can both be drawn. The deck must hold at least as
            // many cards as there are card-area slots.
            List<CardData> list = new List<CardData>();
            list.AddRange(GlobalStatus.CardsDeck);
            for (int i = 0; i < m_cardArea.SlotItems.Length; i++)
            {
                CardData data = list[UnityEngine.Random.Range(0, list.Count)];
                list.Remove(data);
                m_handCards[i] = data;
                m_cardArea.DrawCard(i, data);
                yield return new WaitForSeconds(0.1f);
            }
            #endregion

            MessageTip.Show("小丑好像在想接下来该表演什么");
            IsBattle = true;
            // The space buttons stay enabled only while the loop waits for the player's Continue.
            m_cardSpace.SetBtnActive(true);

            yield return new WaitUntil(GetContinue);
            m_cardSpace.SetBtnActive(false);

            IsBattle = false;

            foreach (var item in m_cardArea.SlotItems)
            {
                item.CardItem.transform.DOScale(0, 0.5f);
            }
            // Block counters tick down once per turn, never below zero, before this turn's cards
            // resolve.
            NoLaugh(-1);
            NoPressure(-1);

            // Pre-skills run for every placed card before any card resolves, but only when the
            // card's types list contains its slot index, so placement decides whether a skill
            // fires. Every space slot is expected to hold a card here.
            for (int i = 0; i < m_cardSpace.SlotItems.Length; i++)
            {
                CardData cardData = m_cardSpace.SlotItems[i].CardItem.Data;
                if (cardData.types.Contains(i) && cardData.preSkills != null)
                {
                    Skiller.OnUse(this, i, cardData.preSkills);
                }
            }

            MessageTip.Show("小丑讲了个笑话");
            StartCoroutine(PlaySpine("joke", false));
            AudioManager.Play("小丑逗笑");

            for (int i = 0; i < m_cardSpace.SlotItems.Length; i++)
            {
                CardSlotItem slotItem = m_cardSpace.SlotItems[i];

                GameCardItem card = slotItem.CardItem;
                CardData data = card.Data;

                card.transform.DOMove(m_spaceFlyTarget.position, 0.5f);
                card.transform.DOScale(2, 0.5f);
                yield return new WaitForSeconds(0.5f);

                // When AnimNum returns true, an extra half-second passes before the card's values
                // are applied.
                if (card.AnimNum(0.5f))
                {
                    yield return new WaitForSeconds(0.5f);
                }

                // Laugh is added and the card's pressure value is subtracted; either call may
                // start SettleCoroutine, which stops this loop.
                AddLaugh(card.TempLaugh);
                AddPressure(-card.TempPressure);

                // The main skill follows the same slot-type rule as the pre-skills. After a main
                // skill the loop waits for IsContinue, so that skill must lead to Continue being
                // called or the turn stalls.
                if (data.types.Contains(i) && data.skills != null)
                {
                    Skiller.OnUse(this,i,data.skills);
                    yield return new WaitUntil(GetContinue);
                }
                yield return new WaitForSeconds(0.5f);

                // Scale is reset to one after hiding, so the card is at normal size if it is shown
                // again.
                card.transform.DOScale(0, 0.5f).SetEase(Ease.InBack).OnComplete(() =>
                {
                    card.gameObject.SetActive(false);
                    card.transform.localScale = Vector3.one;
                });


                // Checked after every card. One large laugh gain can cross several thresholds, and
                // each opens its own reward dialog in turn. Walking by position with ElementAt
                // lets the flag be written inside the loop, and j is the reward's order.
                for (int j = 0; j < m_rewardDic.Count; j++)
                {
                    var r = m_rewardDic.ElementAt(j);

                    if (m_laugh >= r.Key && r.Value == false)
                    {
                        MessageTip.Show("观众的笑声进入了高潮！");
                        AudioManager.Play("大笑声");
                        m_rewardDic[r.Key] = true;

                        yield return new WaitForSeconds(0.5f);

                        var select = UIDialog.CreateFromPrefab("SelectCardDialog").GetComponent<SelectCardDialog>();
                        select.Init(m_stageData.cardsId, j, m_laughValue);
                        select.SetCloseCallback(Continue);
                        select.Show();

                        yield return new WaitUntil(GetContinue);
                    }
                }
            }

            yield return new WaitForSeconds(0.5f);

            MessageTip.Show("观众们有所反应");
            StartCoroutine(PlaySpine("attacked", false));

            // CurrentData is read again because SetRandomHappy may have replaced it with the happy
            // intention during the turn. The skill is applied with index 0, then every happy face
            // loses a turn.
            intention = m_intentionDice.CurrentData;
            m_intentionDice.SetText(intention.story);
            m_intentionDice.PopIntention();
            Skiller.OnUse(this,0,intention.skill);

            m_intentionDice.ExtendAllHappy(-1);

            yield return new WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// Consumes the flag, so each set releases exactly one WaitUntil, and a flag set before the
    /// wait starts still counts.
    /// </summary>
    private bool GetContinue()
    {
        if(IsContinue)
        {
            IsContinue = false;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Static so dialog callbacks can release the loop without a reference to this page.
    /// </summary>
    public static void Continue()
    {
        IsContinue = true;
    }

    /// <summary>
    /// Gains are dropped while the no-laugh counter is active, but losses still apply. The result
    /// is clamped to 0..target: laugh 45 plus 12 with target 50 becomes 50 and settles as a win. A
    /// zero change plays no sound.
    /// </summary>
    public void AddLaugh(int value)
    {
        if(value>0 && m_noLaughTurn > 0)
        {
            return;
        }
        m_laugh = Mathf.Clamp(m_laugh + value, 0, m_targetLaugh);
        m_laughValue.SetValue(m_laugh);
        if(value > 0) 
        {
            AudioManager.Play("笑声");
        }
        else if(value < 0) 
        {
            AudioManager.Play("嘘声");
        }
        if (m_laugh >= m_targetLaugh)
        {
            StartCoroutine(SettleCoroutine(true));
        }
    }

    /// <summary>
    /// Only reductions are blocked by the no-pressure counter; increases always apply. The value is
    /// clamped to 0..max, and reaching max (60 from Init) settles as a loss. The turn loop passes
    /// the negated card pressure, so a positive card value lowers pressure.
    /// </summary>
    public void AddPressure(int value)
    {
        if (value<0 && m_noPressureTurn>0)
        {
            return;
        }
        m_pressure = Mathf.Clamp(m_pressure + value, 0, m_maxPressure);
        m_pressureValue.SetValue(m_pressure);
        if (m_pressure >= m_maxPressure)
        {
            StartCoroutine(SettleCoroutine(false));
        }
    }

    /// <summary>
    /// Positive turns extend the block and the loop's -1 counts it down. The floor at zero keeps
    /// extra decrements from building up: 0 plus -1 stays 0.
    /// </summary>
    public void NoLaugh(int turn)
    {
        m_noLaughTurn = Mathf.Max(m_noLaughTurn + turn, 0);
    }

    public void NoPressure(int turn)
    {
        m_noPressureTurn = Mathf.Max(m_noPressureTurn + turn, 0);
    }

    /// <summary>
    /// Scene 1 is reloaded both for the next stage and for a retry; which stage loads depends on
    /// GlobalStatus.Stage.
    /// </summary>
    private void LoadStage()
    {
        SceneManager.LoadScene(1);
    }

    private void BackToMain()
    {
        SceneManager.LoadScene(0);
    }

    /// <summary>
    /// Shared by win and loss; only the first call settles the stage. Stage 3 shows the ending story
    /// from stage 4's data and then returns to scene 0. Other wins advance GlobalStatus.Stage and
    /// reload scene 1.
    /// </summary>
    private IEnumerator SettleCoroutine(bool isWin)
    {
        if (m_mainCoroutine == null)
            yield break;
        IsBattle = false;
        StopCoroutine(m_mainCoroutine);
        m_mainCoroutine = null;
        yield return new WaitForSeconds(1f);
        AudioManager.MuteBGM(true);
        MessageDialog dialog = UIDialog.CreateFromPrefab("MessageDialog").GetComponent<MessageDialog>();

        if (isWin)
        {
            if (GlobalStatus.Stage == 3)
            {
                AudioManager.PlayBGM("op");
                var end = UIDialog.CreateFromPrefab("EndStoryDialog");
                var endData = CsvReader.GetItem<StageData>(4);
                end.SetText(endData.story);
                end.SetCloseCallback(BackToMain);
                end.Show();
            }
            else
            {
                AudioManager.Play("小丑胜利");
                // Stage is advanced before the reload so Init reads the next stage. A loss leaves
                // it unchanged, so a retry replays the same stage.
                GlobalStatus.Stage++;
                dialog.SetText("完成关卡");
                dialog.SetButton("下一关", LoadStage);
            }
        }
        else
        {
            StartCoroutine(PlaySpine("die", false));
            AudioManager.Play("小丑失败");
            dialog.SetText("关卡失败");
            dialog.SetButton("重新来过", LoadStage);
        }
    }



    /// <summary>
    /// Plays on track 0. A non-looping clip gets a fixed two seconds, whatever its length, before
    /// the idle loop resumes. Without a skeleton it does nothing.
    /// </summary>
    private IEnumerator PlaySpine(string name, bool isLoop)
    {
        if (m_skeleton == null)
            yield break;

        m_skeleton.AnimationState.SetAnimation(0, name, isLoop);

        if(!isLoop)
        {
            yield return new WaitForSeconds(2);
            StartCoroutine(PlaySpine("idle", true));
        }
    }

    /// <summary>
    /// Opens a deck view dialog; unlike the reward flow, no click action is set here.
    /// </summary>
    public void On_ClickCardDeck() 
    {
        CardDeckDialog dlg=UIDialog.CreateFromPrefab("CardDeckDialog").GetComponent<CardDeckDialog>();
        dlg.Init();
        dlg.Show();
    }

}
