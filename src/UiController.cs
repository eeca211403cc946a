/*
 * Runs the slot machine screen: it turns taps on named button colliders into bet, line, spin,
 * paytable, sound and menu actions. It starts the wheels and gathers each wheel's stopped symbols
 * through the rotation listener, then asks ResultChecker for the win and any free spins. The
 * credit balance in SlotsPreferences changes at once, and coroutines count the displayed numbers
 * up or down, cycle winning lines and slide panels. The fields isRunning, dialogShown,
 * noFreeSpins, closeFreeSpins and toShowMiniGame are shared by every path and decide which input
 * is accepted and whether the next free spin or mini-game starts.
 */
using System;
using System.Text.RegularExpressions;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
/// <summary>
/// Each Wheel gets this object as its RotationFinishedListener, so onRotationFinished runs once per
/// stopped wheel.
/// </summary>
public class UiController:MonoBehaviour, Wheel.OnRotationFinishedListener
{
    public float slideMagnitudeX, slideMagnitudeY;
    /// <summary>
    /// Bet per line; the total stake is betSum * linesCount, kept in totalBetSum and charged when a
    /// paid spin starts.
    /// </summary>
    private float betSum = 1f;
    private float totalBetSum = 1f;
    /// <summary>
    /// Upper bound for the per-line bet; the bet buttons lower it when credits cannot cover maxBet
    /// on every line.
    /// </summary>
    private float maxBet = 5f;
    /// <summary>
    /// These values must equal the GameObject names of the button colliders, because ProcessHit
    /// switches on the hit collider's name.
    /// </summary>
    public const string B_AUDIO = "audio";
    public const string B_BETMAX = "betmax";
    public const string B_BETONE = "betone";
    public const string BAR_BONUS = "bonus";
    public const string B_LEADER = "leader";
    public const string B_SPIN = "spin";
    public const string B_LINES = "no_lines";
    public const string B_PAYTABLE = "paytable";
    public Sprite payTableButtonImage, backToGameButtonImage;

    public GameObject paytableObject;
    public ParticleSystem coinParticles;
    public SpriteRenderer paytableButton;
    public GameObject soundButton, tapjoyObject, miniGameObject, linesObject, menuDialogRequest;
    public MessageDialog messageDialog;
    public GameObject[] reelObjects = new GameObject[5];
    public TextMesh creditTextMesh, betTextMesh, paidTextMesh, totalBetTextMesh,
                    linesTextMesh, freeSpinsTextMesh, freeSpinsWinningsMesh, bonusTextMesh;

    private string playLink;
    public GameObject GameButtons;
    public AudioClip[] winAudioClips;
    public Sprite audioOffSprite, audioOnSprite;
    private int reelCount;
    /// <summary>
    /// One symbol-name array per wheel, filled in the order the wheels report stopping, indexed by
    /// reelCount.
    /// </summary>
    private string[][] reelsResult;
    private AudioSource buttonSource, reelSpinSource;
    public ExitDialog exitDialogComponent;
    public AudioSource ambienceAudioSource;
    /// <summary>
    /// Win being counted into the credit display; it is negative while a mini-game loss is counted
    /// down.
    /// </summary>
    private float mWinning;
    private Wheel[] wheels = new Wheel[5];
    private float winningsAdded;
    /// <summary>
    /// While true, the bet, lines, spin and paytable buttons are ignored; it covers spinning, win
    /// counting and an open mini-game.
    /// </summary>
    private bool isRunning;
    private bool minigameShown;
    private int spinCount;
    private int linesCount = 1;
    /// <summary>
    /// Credit value shown during a count animation, taken from the balance before the win or loss
    /// was applied.
    /// </summary>
    private float initialCredits;
    public bool dialogShown;
    private SlotsServerRequest request;
    private int adCounter;
    private minigame.MiniGameObjects miniGameObjComponent;
    private float[] miniGameWinnings;
    private ArrayList symbolSounds = new ArrayList();
    public GameObject[] freeCoinsLevelsObjects;
    public GameObject[] rightBorderObjects;
    private AudioSource stopSource, winSource, loseSource;
    private dialogrequest.AppsDialogRequest menuDialogComponent;
    private ShowPayLines showPayLines;
    private float initialPayTableXPos;
    private float initialButtonsYPosition;
    private float initialFreeCreditBarXPosition;
    /// <summary>
    /// Free spins still to schedule; while above zero, wins are tripled and every button tap is
    /// ignored after its clean-up steps.
    /// </summary>
    private int noFreeSpins;
    private float amountFreeSpins;
    /// <summary>
    /// Set when the free spin count reaches zero, so the next checkFreeSpin brings the buttons back
    /// instead of spinning.
    /// </summary>
    private bool closeFreeSpins = false;
    /// <summary>
    /// Deferred mini-game countdown, set to 2 when a mini-game comes due during free spins.
    /// </summary>
    private int toShowMiniGame = 0;
    private float nextSpinDelay;
    private int lastBonusLevelCount;

    void Awake()
    {
        updateCamera();
        // Activating and then hiding the menu dialog lets its components run their own Awake
        // before GetComponent reads them below.
        menuDialogRequest.SetActive(true);
        menuDialogRequest.SetActive(false);

        showPayLines = linesObject.GetComponent<ShowPayLines>();
        menuDialogComponent = menuDialogRequest.GetComponent<dialogrequest.AppsDialogRequest>();
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        request = gameObject.GetComponent <SlotsServerRequest>();
        MySingleton<AndroidAdMobController>.Instance.LoadAds();
        
        miniGameObjComponent = miniGameObject.GetComponent<minigame.MiniGameObjects>();
        // The static events are subscribed once here and are not removed in this class.
        minigame.MiniGameObjects.OnWin += HandleOnWin;
        minigame.MiniGameObjects.OnCancel += HandleCancelMiniGame;
        isRunning = false;

        creditTextMesh.text = SlotsPreferences.Instance.Credits + "";
        for (int i = 0; i < reelObjects.Length; i++)
        {
            wheels[i] = reelObjects[i].GetComponent<Wheel>();
            wheels[i].RotationFinishedListener=this;
        }
        // Five arrays, matching the five wheels that onRotationFinished waits for.
        reelsResult = new string[5][];
        buttonSource = AddAudio("sounds/button", false, true, 1f);
        reelSpinSource = AddAudio("sounds/spin", false, true, 1f);
        
        SpriteRenderer soundButtonRenderer =  soundButton.GetComponent<SpriteRenderer>();
        // Sound 1 means sound on (playSound only plays then); 0 shows audioOnSprite and stops the
        // ambience.
        if (SlotsPreferences.Instance.Sound == 0)
        {
            soundButtonRenderer.sprite = audioOnSprite;
            ambienceAudioSource.Stop();
        }else
        {
            soundButtonRenderer.sprite = audioOffSprite;
            ambienceAudioSource.Play();
        }
        
        // These rest positions are the targets the paytable and button slide coroutines return to.
        initialPayTableXPos = paytableObject.transform.position.x;
        initialButtonsYPosition = GameButtons.transform.position.y;
        updateCredits();
    }
    /// <summary>
    /// Closing the mini-game frees the spin buttons and resumes any free-spin run through
    /// checkFreeSpin.
    /// </summary>
    void HandleCancelMiniGame()
    {
        isRunning = false;
        dialogShown = false;
        miniGameObjComponent.CloseMiniGame();
        checkFreeSpin();
    }

    /// <summary>
    /// amount[0] is the mini-game result: positive adds credits, negative removes them, and zero
    /// closes at once. In every case the stored balance changes here and the coroutines only
    /// animate the text, starting from initialCredits, the balance before the change.
    /// </summary>
    void HandleOnWin(float[ ] amount)
    {
        dialogShown = false;
        miniGameWinnings = amount;
        if (amount[0] > 0) 
        {
            initialCredits = SlotsPreferences.Instance.Credits;
            SlotsPreferences.Instance.Credits += amount[0];
            StartCoroutine("ScoreMiniGameCoroutine");
        }else if(amount[0] < 0)
        {
            initialCredits = SlotsPreferences.Instance.Credits;
            SlotsPreferences.Instance.Credits += amount[0];
            // A loss may not push the balance below zero; the countdown still runs over the full
            // loss and then updateCredits shows the clamped value.
            if(SlotsPreferences.Instance.Credits < 0)
            {
                SlotsPreferences.Instance.Credits = 0;
            }
            StartCoroutine("DecScoreMiniGameCoroutine");
        }else
        {
            mWinning = 0;
            updateCredits();
            miniGameObjComponent.CloseMiniGame();
            isRunning = false;
            checkFreeSpin();
        }
    }
    void updateCamera()
    {
        // Scales the orthographic size by the ratio of the camera rect's aspect to the screen's
        // aspect. Example: a 1x1 rect (aspect 1) on a 1920x1080 screen (aspect 1.78) turns a size
        // of 5 into about 2.81.
        float defaultAspectRatio =  Camera.main.rect.width / Camera.main.rect.height;
        float currentAspectRatio =  (float)Screen.width / Screen.height;
        Camera.main.orthographicSize = Camera.main.orthographicSize *( defaultAspectRatio / currentAspectRatio);
    }
    /// <summary>
    /// Counts a mini-game loss off the credit text in about the length of the lose sound.
    /// </summary>
    IEnumerator DecScoreMiniGameCoroutine()
    {
        float soundDuration = 1.358f;
        yield return new WaitForSeconds(1.5f);
        checkFreeSpin();
        if(loseSource == null )
        {
            loseSource = AddAudio("sounds/lose", false, true, 1f);
        }
        playSound(loseSource);
        miniGameObjComponent.CloseMiniGame();
        mWinning = miniGameWinnings[0];
        // Step per 0.01 s tick. Example: a loss of 200 gives 200 * 0.02 / 1.358 = 2.9, truncated
        // to 2, so about 100 ticks; the step is never below 1, so the loop always ends.
        int decreaseAmount = (int)(Math.Abs(mWinning) * 0.02f / soundDuration);
        if(decreaseAmount < 1)
        {
            decreaseAmount = 1;
        }
        while (mWinning < 0)
        {
            mWinning += decreaseAmount;
            initialCredits -= decreaseAmount;
            creditTextMesh.text = initialCredits +"";
            yield return new WaitForSeconds(0.01f);
        }
        updateCredits();
        isRunning = false;
    }
    /// <summary>
    /// Adds the mini-game win to any win still uncounted, shows it as paid, then ticks the credit
    /// text every 0.08 s.
    /// </summary>
    IEnumerator ScoreMiniGameCoroutine()
    {
        yield return new WaitForSeconds(1.5f);
        checkFreeSpin();
        miniGameObjComponent.CloseMiniGame();
        playSound(winSource);
        mWinning += miniGameWinnings[0];
        paidTextMesh.text = mWinning + "";
        yield return new WaitForSeconds(0.9f);
        float noCalls = 12.5f;
        // The step is about a twelfth of the win, at least 1. Example: 100 gives a step of 8 and
        // 13 ticks before the remaining win drops to 0.1 or below.
        int increaseAmount =(int)(Math.Abs(mWinning)/ noCalls);
        if(increaseAmount < 1)
        {
            increaseAmount = 1;
        }
        while (mWinning > 0.1f)
        {
            mWinning -= increaseAmount;
            initialCredits++;
            winningsAdded++;
            creditTextMesh.text = initialCredits +"";
            yield return new WaitForSeconds(0.08f);
        }
        // Snaps the text to the stored balance, whatever the ticks showed.
        updateCredits();
        isRunning = false;
    }
    void Start()
    {
        // On the first launch the player becomes the "Guest" user before anything else reads the
        // preferences.
        if (SlotsPreferences.Instance.PlayerPrefsFirstTime)
        {
            SlotsPreferences.Instance.switchUser("Guest");
            SlotsPreferences.Instance.User = "Guest";
            SlotsPreferences.Instance.PlayerPrefsFirstTime = false;
        }
        if (SlotsPreferences.Instance.HasLogInGplus)
        {
            MySingleton<playgames.GameManager>.Instance.Authenticate();
        }
        showPayLines.showLineNumbers(linesCount);
        linesTextMesh.text = linesCount + "";
        winSource = AddAudio("sounds/win", false, true, 1f);
        // symbolSounds is built in the same index order as ResultChecker's symbol data; symbols
        // without their own sound share winSource, so every index has an entry.
        int size = winAudioClips.Count();
        for (int i = 0; i < size; i++)
        {
            if(ResultChecker.Instance.getSymbolResultData(i).hasSound)
            {
                symbolSounds.Add(AddAudio(winAudioClips[i], false, true, 1f));
            }else
            {
                symbolSounds.Add(winSource);
            }
        }
        StartCoroutine("freeCoinsTimerCoroutine");

        // Moves each right-border object's x to the world x of the screen's right edge, keeping
        // its y and z.
        Vector3 posRight = Camera.main.ScreenToWorldPoint( new Vector3(Screen.width, Screen.height,0f) );
        foreach (GameObject obj in rightBorderObjects) {
            Vector3 currentPos = obj.transform.position; 
            currentPos.x = posRight.x;
            obj.transform.position = currentPos;
        }
        MySingleton<UnityAdsExample>.Instance.PointsCallback = HandleTapPointsEarned;
    }
    /// <summary>
    /// Preferences are saved when the app loses focus and read back when it regains it.
    /// </summary>
    void OnApplicationFocus(bool resumed) {
        if (! resumed)
        {
            SlotsPreferences.Instance.saveExternalData();
        }else
        {
            SlotsPreferences.Instance.tryReadExternalData();
        }
    }
    /// <summary>
    /// Credits points given through the singleton's points callback, updates the menu's counter if
    /// the menu is open, and shows a message that closes after 2 s.
    /// </summary>
    public void HandleTapPointsEarned(int points)
    {
        if(menuDialogComponent.gameObject.activeInHierarchy)
        {
            menuDialogComponent.StartWinningsCounter(points);
        }
        SlotsPreferences.Instance.Credits += points;
        updateCredits();
        showMessage("credits have been added to your account", "" + points, MessageDialog.MessageType.OK);
        StartCoroutine("closeCreditsMessage");
    }

    public void HandleSpendTapPointsSucceeded(int points)
    {

    }
    private void resolveTapJoyPoints(int points)
    {
    }

    void Update()
    {
        // Converts the press to a world point and takes the 2D collider under it; presses that
        // miss every collider do nothing.
        if (Input.GetMouseButtonDown(0))
        {
            Vector3 position = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0));
            Vector2 pos2d = new Vector2(position.x, position.y);
            Collider2D collider = Physics2D.OverlapPoint(pos2d);
            if (collider != null)
            {
                ProcessHit(collider);
            }
            
        }
        processBackPress();
    }
    
    /// <summary>
    /// Escape closes the top layer first: the paytable, then an open mini-game (cancelled) or the
    /// menu; with nothing open it shows the exit dialog.
    /// </summary>
    void processBackPress()
    {
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            if(paytableObject.activeInHierarchy)
            {
                hidePayTable();
            }
            else
            {
                if(dialogShown)
                {
                    if(miniGameObjComponent.gameObject.activeInHierarchy)
                    {
                        HandleCancelMiniGame();
                    }else
                    {
                        removeHUD();
                    }
                }else
                {
                    adCounter++;
                    exitDialogComponent.gameObject.SetActive(true);
                    dialogShown = true;
                }
            }
        }
    }
    public void setDialogShown(bool shown)
    {
        dialogShown = shown;
    }
    /// <summary>
    /// Taps are dropped while a dialog is shown. Otherwise any tap first ends the winning-line
    /// cycle and any running win count, which shows the stored balance at once, and closes the
    /// paytable. Only then is the button checked, so during free spins every tap still skips the
    /// count.
    /// </summary>
    void ProcessHit(Collider2D Collider)
    {
        if(dialogShown)
        {
            return;
        }
        showPayLines.clearLines();
        StopCoroutine("WinLinesCoroutine");
        if(mWinning > 0 && isRunning)
        {
            // If the count is cut short and no mini-game was opened for this spin, the mini-game
            // check still runs before the transfer stops.
            if(!minigameShown)
            {
                checkShowMiniGame();
            }
            StopCreditTransfer();
        }
        if(paytableObject.activeInHierarchy)
        {
            hidePayTable();
        }
        showPayLines.clearLines();
        if(noFreeSpins > 0)
        {
            return;
        }
        switch (Collider.gameObject.name)
        {
            case BAR_BONUS:
                GiveCreditBonus();
                break;
            case B_BETONE:
                if (!isRunning)
                {
                    // Highest per-line bet the player can cover: floor(credits / lines) when
                    // credits fall short of maxBet on every line, else maxBet. Example: 30 credits
                    // on 10 lines gives 3.
                    float maximumBet = SlotsPreferences.Instance.Credits < maxBet * linesCount ? (int)(SlotsPreferences.Instance.Credits / linesCount) : maxBet;
                    if(maximumBet == 0)
                    {
                        checkRefill();
                        betSum = 0;
                    }else
                    {    
                        // Steps the bet up by 1 and wraps at the top. With a cap of 5 it goes
                        // 1,2,3,4,5,1; a bet already above a lowered cap becomes betSum - cap + 1,
                        // so 5 with a cap of 3 becomes 3.
                        betSum += betSum < maximumBet ? 1 : -maximumBet +1;
                    }
                    totalBetSum = betSum * linesCount;
                    playSound(buttonSource);
                    betTextMesh.text = betSum + "";
                    totalBetTextMesh.text = totalBetSum + "";
                }
                break;
            case B_BETMAX:
                if (!isRunning)
                {
                    // Bet max also picks all 20 lines and spins straight away when the stake fits,
                    // charging the credits after the wheels start.
                    linesCount = 20;
                    showPayLines.showLineNumbers(linesCount);
                    betSum = SlotsPreferences.Instance.Credits < maxBet * linesCount ? (int)(SlotsPreferences.Instance.Credits / linesCount) : maxBet;
                    totalBetSum = betSum * linesCount;
                    checkRefill();
                    playSound(buttonSource);
                    betTextMesh.text = betSum + "";
                    totalBetTextMesh.text = totalBetSum + "";
                    linesTextMesh.text = linesCount + "";
                    if (totalBetSum > 0 && SlotsPreferences.Instance.Credits - totalBetSum >= 0 && !miniGameObject.activeInHierarchy)
                    {
                        playSound(buttonSource);
                        paidTextMesh.text = "0";
                        startGame();
                        SlotsPreferences.Instance.Credits -= totalBetSum;
                        creditTextMesh.text = SlotsPreferences.Instance.Credits + "";
                    }
                }
                break;
            case B_SPIN:
                if (!isRunning)
                {
                    checkRefill();
                    // When the stake no longer fits, the bet shrinks to what the credits cover on
                    // the current lines. Example: 25 credits, 20 lines, bet 2 gives bet 1 and a
                    // stake of 20.
                    if (SlotsPreferences.Instance.Credits - totalBetSum < 0)
                    {
                        betSum = (int)(SlotsPreferences.Instance.Credits / linesCount);
                        totalBetSum = betSum * linesCount;
                        betTextMesh.text = betSum + "";
                        totalBetTextMesh.text = totalBetSum + "";
                    }
                    // A bet that shrank to 0 is raised back to 1 when there is at least one credit
                    // per line; otherwise the stake stays 0 and no spin starts.
                    if (betSum == 0 && SlotsPreferences.Instance.Credits >= linesCount)
                    {
                        betSum = 1;
                        totalBetSum = betSum * linesCount;
                        betTextMesh.text = betSum + "";
                        totalBetTextMesh.text = totalBetSum + "";
                    }
                    if (totalBetSum > 0 && !miniGameObject.activeInHierarchy )
                    {
                        paidTextMesh.text = "0";
                        playSound(buttonSource);
                        startGame();
                        SlotsPreferences.Instance.Credits -= totalBetSum;
                        creditTextMesh.text = SlotsPreferences.Instance.Credits + "";
                    }
                }
                break;
            case B_AUDIO:
                toggleSound(Collider);
                playSound(buttonSource);
                break;
            case B_LEADER:
                playSound(buttonSource);
                showMenuDialog();
                break;
            case B_PAYTABLE:
                if (!isRunning)
                {
                    playSound(buttonSource);
                    if (paytableObject.activeInHierarchy)
                    {
                        hidePayTable();
                    }else
                        showPayTable();

                }
                break;
            case B_LINES:
                if (!isRunning)
                {
                    playSound(buttonSource);
                    // Cycles 1..20 and wraps to 1. The check uses the stake from before the
                    // change; if it exceeds the credits, lines reset to 1.
                    linesCount = (linesCount + 1) % 21;
                    if(totalBetSum <= SlotsPreferences.Instance.Credits)
                    {
                        linesCount = linesCount == 0 ? 1 : linesCount;
                    }else
                    {
                        linesCount = 1;
                    }
                    totalBetSum = linesCount * betSum;
                    // Restarting the coroutine shows the chosen lines for a fresh 2 seconds after
                    // the last tap.
                    StopCoroutine("hideLines");
                    StartCoroutine("hideLines");
                    linesTextMesh.text = linesCount + "";
                    showPayLines.setLines(linesCount);
                    totalBetTextMesh.text = totalBetSum + "";
                }
                break;
            default: break;
        }
    }

    /// <summary>
    /// Gives the timed bonus only when the period has run out, paying 250 * FreeCoinsIndex and
    /// advancing the index mod 4. An index of 0 is lifted to 1 afterwards, so from 1 the payouts
    /// cycle 250, 500, 750. The result is 0 on every path.
    /// </summary>
    public float GiveCreditBonus()
    {
        if(checkFreeCoinsPeriod())
        {
            playSound(buttonSource);
            float freeCoins = 250 * SlotsPreferences.Instance.FreeCoinsIndex;
            SlotsPreferences.Instance.FreeCoinsIndex = (short)((SlotsPreferences.Instance.FreeCoinsIndex + 1) % 4);
            SlotsPreferences.Instance.Credits += freeCoins;
            updateCredits();
            paidTextMesh.text = freeCoins + "";
            coinParticles.gameObject.SetActive(true);
            coinParticles.maxParticles = (int)freeCoins;
            coinParticles.Play();
            StartCoroutine("closeParticles");

            // Stores the grant time in milliseconds; checkFreeCoinsPeriod measures the next wait
            // from it.
            SlotsPreferences.Instance.LastTime = DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond;
            for(int i = 0; i< 5; i++)
            {
                freeCoinsLevelsObjects[i].SetActive(false);
            }
            if(SlotsPreferences.Instance.FreeCoinsIndex > 0)
            {
                // Lights level objects 0..index; at index 3 object 4 is lit too, so all five show.
                // This needs at least five objects.
                for (int i = 0; i < SlotsPreferences.Instance.FreeCoinsIndex + 1; i++)
                {
                    if(i == 3)
                    {
                        freeCoinsLevelsObjects[i+1].SetActive(true);
                    }    
                    freeCoinsLevelsObjects[i].SetActive(true);
                }
            }
            
            if (SlotsPreferences.Instance.FreeCoinsIndex == 0)
            {
                SlotsPreferences.Instance.FreeCoinsIndex += 1;
            }
        }
        return 0;
    }
    
    IEnumerator hideLines()
    {
        yield return new WaitForSeconds(2f);
        showPayLines.clearLines();
    }
    private void showPayTable()
    {
        // Stopping the running slide first keeps a show and a hide from moving the paytable in
        // opposite directions at once.
        StopCoroutine("paytableCoroutine");
        paytableButton.sprite = backToGameButtonImage;
        paytableObject.SetActive(true);
        StartCoroutine("paytableCoroutine",1);
    }
    private void hidePayTable()
    {
        StopCoroutine("paytableCoroutine");
        paytableButton.sprite = payTableButtonImage;
        StartCoroutine("paytableCoroutine", -1);
    }
    /// <summary>
    /// Positive direction eases the paytable 10% per frame toward x = 0; otherwise it eases back to
    /// its start x and is deactivated. Both snap to the target once within 0.05.
    /// </summary>
    IEnumerator paytableCoroutine(int direction)
    {
        if(direction > 0)
        {
            while(paytableObject.transform.position.x > 0.05f)
            {
                Vector3 pos = paytableObject.transform.position;
                pos.x = Mathf.Lerp(pos.x, 0, 0.1f);
                paytableObject.transform.position = pos;
                yield return null;
            }
            paytableObject.transform.position = new Vector3(0, paytableObject.transform.position.y, paytableObject.transform.position.z) ;
        }else
        {
            while (paytableObject.transform.position.x < initialPayTableXPos - 0.05f)
            {
                Vector3 pos = paytableObject.transform.position;
                pos.x = Mathf.Lerp(pos.x, initialPayTableXPos, 0.1f);
                paytableObject.transform.position = pos;
                yield return null;
            }
            paytableObject.transform.position = new Vector3(initialPayTableXPos, paytableObject.transform.position.y, paytableObject.transform.position.z);
            paytableObject.SetActive(false);
        }
        
    }
    /// <summary>
    /// Checks the bonus timer once per second for the whole life of this object, which also keeps
    /// the countdown text current.
    /// </summary>
    IEnumerator freeCoinsTimerCoroutine()
    {
        while(true)
        {
            if(checkFreeCoinsPeriod())
            {
                for (int i = 0; i < 5; i++)
                {
                    freeCoinsLevelsObjects[i].SetActive(false);
                }
                if (SlotsPreferences.Instance.FreeCoinsIndex > 0)
                {
                    for (int i = 0; i < SlotsPreferences.Instance.FreeCoinsIndex + 1; i++)
                    {
                        if (i == 3)
                        {
                            freeCoinsLevelsObjects[i + 1].SetActive(true);
                        }
                        freeCoinsLevelsObjects[i].SetActive(true);
                    }
                }
            }
            yield return new WaitForSeconds(1f);
        }
    }
    /// <summary>
    /// Positive direction activates the buttons and eases them up to their start y; otherwise they
    /// ease 20 units down, are snapped there and deactivated.
    /// </summary>
    IEnumerator uiFreeSpinsCoroutine(int direction)
    {
        float buttonsOffset = 20;
        if(direction > 0)
        {
            GameButtons.SetActive(true);
            while(GameButtons.transform.position.y < initialButtonsYPosition - 0.06f)
            {
                Vector3 pos = GameButtons.transform.position;
                pos.y = Mathf.Lerp(pos.y, initialButtonsYPosition, 0.06f);
                GameButtons.transform.position = pos;
                yield return null;
            }
            GameButtons.transform.position = new Vector3(GameButtons.transform.position.x, initialButtonsYPosition, GameButtons.transform.position.z);
        }else
        {
            while(GameButtons.transform.position.y > initialButtonsYPosition - buttonsOffset + 0.04f)
            {
                Vector3 pos = GameButtons.transform.position;
                pos.y = Mathf.Lerp(pos.y, initialButtonsYPosition - buttonsOffset, 0.04f);
                GameButtons.transform.position = pos;
                yield return null;
            }
            GameButtons.transform.position = new Vector3(GameButtons.transform.position.x, initialButtonsYPosition - buttonsOffset, GameButtons.transform.position.z);
            GameButtons.SetActive(false);
        }
    }

    private void showMenuDialog()
    {
        menuDialogRequest.SetActive(true);
        dialogShown = true;
    }

    private void toggleSound(Collider2D Collider)
    {
        
        SpriteRenderer sr = Collider.GetComponent<SpriteRenderer>();
        // Flips Sound between 0 and 1; turning sound on while the wheels run restarts the spin
        // sound.
        SlotsPreferences.Instance.Sound = (SlotsPreferences.Instance.Sound +1 )%2;
        if (SlotsPreferences.Instance.Sound == 0)
        {
            sr.sprite = audioOnSprite;
            if(reelSpinSource.isPlaying)
            {
                reelSpinSource.Stop();
            }
            ambienceAudioSource.Stop();
        }else
        {
            if(isRunning)
            {
                playReelSpin();
            }
            ambienceAudioSource.Play();
            sr.sprite = audioOffSprite;
        }
    }

    /// <summary>
    /// Starts every wheel with a precomputed stop index from ResultChecker, or -1 when it gives
    /// none. The persisted SpinCount drives the result, wraps to 0 past 100,000,000 and also times
    /// the mini-game. This method charges no credits; paid spins deduct them at the button and free
    /// spins do not.
    /// </summary>
    private void startGame()
    {
        spinCount++;
        // reelCount restarts so onRotationFinished fills reelsResult from its first slot again.
        reelCount = 0;
        isRunning = true;
        playReelSpin();
        ArrayList result;
        ResultChecker.Instance.getWinResult(SlotsPreferences.Instance.SpinCount, linesCount, out result);
        for (int i = 0; wheels.Count() > i; i++)
        {
            if(result != null)
            {
                wheels[i].ResultIndex = (int)result[i];
            }else
            {
                wheels[i].ResultIndex = -1;
            }
            wheels[i].doSpin();
        }
        SlotsPreferences.Instance.SpinCount++;
        if (SlotsPreferences.Instance.SpinCount > 100000000)
        {
            SlotsPreferences.Instance.SpinCount = 0;
        }
    }
    private void playReelSpin()
    {
        if(reelSpinSource.isPlaying)
        {
            reelSpinSource.Stop();
        }
        playSound(reelSpinSource);
    }
    /// <summary>
    /// Each call adds a separate AudioSource component to this object; the overload below loads its
    /// clip from Resources by path.
    /// </summary>
    private AudioSource AddAudio(AudioClip clip, bool loop, bool playAwake, float vol)
    {
        AudioSource newAudio = gameObject.AddComponent<AudioSource>();
        newAudio.clip = clip;
        newAudio.loop = loop;
        newAudio.playOnAwake = playAwake;
        newAudio.volume = vol;
        return newAudio;
    }

    private AudioSource AddAudio(string clipName,bool loop, bool playAwake, float vol)
    {
        AudioClip clip = Resources.Load<AudioClip>(clipName);

        AudioSource newAudio = gameObject.AddComponent<AudioSource>();
        newAudio.clip = clip;
        newAudio.loop = loop;
        newAudio.playOnAwake = playAwake;
        newAudio.volume = vol;
        return newAudio;
    }

    public void playSound(AudioSource soundSource)
    {
        // PlayDelayed(0) restarts the clip even if it is already playing, and nothing plays while
        // Sound is 0.
        if(SlotsPreferences.Instance.Sound == 1)
        soundSource.PlayDelayed(0);
    }
    public void removeHUD()
    {
        menuDialogRequest.SetActive(false);
        dialogShown = false;
    }
    
    void loggedIn(bool isLogged)
    {
        updateCredits();
    }

    
    public void updateCredits()
    {
        creditTextMesh.text = SlotsPreferences.Instance.Credits + "";
    }

    /// <summary>
    /// The balance was already updated when the win or loss was applied, so stopping the count
    /// changes only the display and the paid text.
    /// </summary>
    public void StopCreditTransfer()
    {
        isRunning = false;
        StopCoroutine("ScoreCoroutine");
        StopCoroutine("DecScoreMiniGameCoroutine");
        StopCoroutine("ScoreMiniGameCoroutine");
        StopCoroutine("WinLinesCoroutine");
        paidTextMesh.text = 0 + "";
        mWinning = 0;
        updateCredits();
    }

    public void checkRefill()
    {
        // Exactly zero credits opens the menu, and the message follows a frame later through the
        // coroutine.
        if(SlotsPreferences.Instance.Credits == 0)
        {
            showMenuDialog();
            StartCoroutine("showCreditsMessage");
        }
    }
    IEnumerator showCreditsMessage()
    {
        yield return null;
        showMessage("No credits available in game, get more credits.", "No credits!", MessageDialog.MessageType.NO_CREDITS);
        StartCoroutine("closeCreditsMessage");
    }

    IEnumerator closeCreditsMessage()
    {
        yield return new WaitForSeconds(2f);
        hideMessage();
    }

    /// <summary>
    /// Counts a reel win into the credit text in about five steps of 0.08 s. Example: a win of 12
    /// has a step of 2 and shows +2 five times before the subtraction reaches 0. It then frees the
    /// buttons and checks for a mini-game.
    /// </summary>
    IEnumerator ScoreCoroutine()
    {
        yield return new WaitForSeconds(0.9f);
        float noCalls = 5f;
        int decreaseAmount = (int)(Math.Abs(mWinning) / noCalls);
        if(decreaseAmount < 1)
        {
            decreaseAmount = 1;
        }
        while((mWinning -= decreaseAmount) > 0.1f)
        {
            initialCredits += decreaseAmount;
            creditTextMesh.text = initialCredits + "";
            yield return new WaitForSeconds(0.08f);
        }
        updateCredits();
        mWinning = 0;
        isRunning = false;
        checkShowMiniGame();
    }

    /// <summary>
    /// Plays the mini-games 1 to 5 in a shuffled order stored in preferences, so each appears once
    /// before a new shuffle. The order is rebuilt when missing or when the stored position has
    /// passed its end.
    /// </summary>
    public void showMiniGame()
    {
        dialogShown = true;
        int minigame = 0;
        float[] miniGameOrder;
        if(SlotsPreferences.Instance.MiniGameOrder == null || SlotsPreferences.Instance.MiniGameOrder.Length 
        <= SlotsPreferences.Instance.NextMiniGamePosition )
        {
            miniGameOrder = new float[5] { 1, 2, 3, 4,5};
            SlotsPreferences.Instance.NextMiniGamePosition = 0;
            MyUtils.shuffleArray(miniGameOrder);
            SlotsPreferences.Instance.MiniGameOrder = miniGameOrder .Select( x => (int)x).ToArray();
        }
        minigame = SlotsPreferences.Instance.MiniGameOrder[SlotsPreferences.Instance.NextMiniGamePosition++];

        miniGameObjComponent.setMiniGame(minigame);
        miniGameObjComponent.Init();
        miniGameObjComponent.ShowMiniGame();

    }

    /// <summary>
    /// A mini-game deferred by free spins opens on the second call made after the run has fully
    /// ended, since the counter starts at 2. A mini-game due on the current spin count opens now.
    /// Each trigger moves NextMiniGame from 0 to 1 and then to 2, where it stays.
    /// </summary>
    public void checkShowMiniGame()
    {
        if(!closeFreeSpins && noFreeSpins <= 0 && toShowMiniGame > 0)
        {
            if(toShowMiniGame == 1)
            {
                toShowMiniGame = 0;
                showMiniGame();
            }else
            {
                toShowMiniGame--;
            }
        }
        if (checkMiniGame())
        {
            minigameShown = true;
            if (SlotsPreferences.Instance.NextMiniGame < 1)
            {
                SlotsPreferences.Instance.NextMiniGame = 1;
            }
            else if (SlotsPreferences.Instance.NextMiniGame < 2)
            {
                SlotsPreferences.Instance.NextMiniGame = 2;
            }else if(SlotsPreferences.Instance.NextMiniGame > 2)
            {
                SlotsPreferences.Instance.NextMiniGame = 2;
            }
            // Keeps the spin buttons blocked until the mini-game's win or cancel handler clears
            // it.
            isRunning = true;
            showMiniGame();
        }else
        {
            minigameShown = false;
        }
    }
    /// <summary>
    /// Due when SpinCount is a positive multiple of the current tier, with NextMiniGame taken mod
    /// the tier count. Example: a tier of 50 triggers at spins 50, 100 and so on. During free spins
    /// it defers the game instead of reporting it.
    /// </summary>
    public bool checkMiniGame()
    {
        int spinNo = SlotsPreferences.Instance.SpinCount;
        if(spinNo > 0 && (spinNo % SlotsPreferences.Instance.miniGameTiers[SlotsPreferences.Instance.NextMiniGame %  SlotsPreferences.Instance.miniGameTiers.Length ] ) == 0 )
        {
            if(noFreeSpins > 0)
            {
                toShowMiniGame = 2;
                return false;
            }else
            {
                return true;
            }
            
        }
        return false;
    }

    public void showMessage(String message, String title, MessageDialog.MessageType type, bool blurBg=true)
    {
        messageDialog.Message = message;
        messageDialog.Title = title;
        messageDialog.Type = type;
        messageDialog.BlurBg = blurBg;
        messageDialog.gameObject.SetActive(true);
    }
    public void hideMessage()
    {
        if(messageDialog.gameObject.activeInHierarchy)
        {
            messageDialog.gameObject.SetActive(false);
        }
    }
    IEnumerator messageCloseCoroutine()
    {
        yield return new WaitForSeconds(2f);
        hideMessage();
    }
    /// <summary>
    /// Cycles the winning lines until stopped by name from ProcessHit or StopCreditTransfer. Each
    /// line is drawn, its animated symbols get their number for 1 s and are then reset to -1, and
    /// 0.5 s passes before the next line. Sounds play only on the first pass, and not while a
    /// dialog is shown.
    /// </summary>
    IEnumerator WinLinesCoroutine(ArrayList resultList)
    {
        ArrayList animationsList = new ArrayList();
        ArrayList symbolsTransforms = new ArrayList();
        ArrayList symbolNumbers = new ArrayList();
        ArrayList auxSounds = new ArrayList();
        bool firstShow = true;

        for (int j = 0; j < resultList.Count; j++)
        {
            animationsList.Add(new ArrayList());
            symbolsTransforms.Add(new ArrayList());
            symbolNumbers.Add(new ArrayList());
            int prefabNr1 = -1;
            foreach (Vector2 pos in ((ResultItem)resultList[j]).symbolsPositions)
            {
                // pos.y picks the wheel and pos.x is doubled to index that wheel's symbol objects.
                GameObject auxSymbol = wheels[(int)pos.y].getSymbolAt((int)(2 * pos.x));
                ((ArrayList)symbolsTransforms[j]).Add(auxSymbol.transform);
                String name = auxSymbol.GetComponent<SpriteRenderer>().sprite.name;
                // The symbol number is the digits of the sprite name, and the result data's digits
                // index symbolSounds; a name without digits makes int.Parse throw.
                int number = int.Parse(Regex.Replace(name, "[^\\d]", ""));
                prefabNr1 = int.Parse(Regex.Replace(((ResultItem)resultList[j]).resultData.name, "[^\\d]", ""));
                ((ArrayList)symbolNumbers[j]).Add(number);
                SymbolResultData symbolResult = ResultChecker.Instance.getSymbolResultData(name);
                if(symbolResult.hasAnimation)
                {
                    Animator anim = auxSymbol.GetComponent<Animator>();
                    ((ArrayList)animationsList[j]).Add(anim);
                }
                
            }
            if(((ResultItem)resultList[j]).resultData.hasSound)
            {
                auxSounds.Add(symbolSounds[prefabNr1]);
            }else
            {
                auxSounds.Add(winSource);
            }
        }
        while (true)
        {
            int animNo = 0;
            for (int i = 0; i < resultList.Count; i++)
            {
                showPayLines.showLine(((ResultItem)resultList[i]).line, (ArrayList)symbolsTransforms[i] , wheels.Length);
                animNo = 0;
                yield return new WaitForSeconds(0.1f);
                if(firstShow && !dialogShown)
                {
                    playSound((AudioSource)auxSounds[i]);    
                }
                
                for (int j = 0; j < ((ArrayList)animationsList[i]).Count; j++)
                {
                    animNo = (int)((ArrayList)symbolNumbers[i])[j];
                    Animator anim = (Animator)((ArrayList)animationsList[i])[j];
                    if(!anim.enabled)
                    {
                        anim.enabled = true;
                    }
                    anim.SetInteger("number", animNo);
                }

                yield return new WaitForSeconds(1f);
                foreach (Animator anim in (ArrayList)animationsList[i])
                {
                    anim.SetInteger("number", -1);
                }
                for (int j = 0; j < ((ArrayList)animationsList[i]).Count; j++)
                {
                    Animator anim = (Animator)((ArrayList)animationsList[i])[j];
                    anim.SetInteger("number", -1);
                }
                showPayLines.clearLines();
                yield return new WaitForSeconds(0.5f);
            }
            firstShow = false;
        }
    }

    /// <summary>
    /// Runs the next free spin after the win display time, or after 0.5 s when there was no win. It
    /// goes through startGame directly, so no credits are charged.
    /// </summary>
    IEnumerator freeSpinCoroutine()
    {
        yield return new WaitForSeconds( nextSpinDelay != 0 ? nextSpinDelay : 0.5f);
        StopCreditTransfer();
        showPayLines.clearLines();
        startGame();
    }
    IEnumerator closeParticles()
    {
        yield return new WaitForSeconds(coinParticles.duration);
        coinParticles.gameObject.SetActive(false);
    }
    /// <summary>
    /// Runs after every spin result and mini-game: it either ends a finished free-spin run or
    /// counts one spin down and schedules it. Ten awarded spins schedule spins at counts 9 down to
    /// 0, and the call after that brings the buttons back.
    /// </summary>
    private void checkFreeSpin()
    {
        if(closeFreeSpins)
        {
            StartCoroutine("uiFreeSpinsCoroutine",1);
            closeFreeSpins = false;
            paidTextMesh.text = amountFreeSpins + "";
        }else if(noFreeSpins > 0)
        {
            noFreeSpins--;
            if( noFreeSpins == 0 )
            {
                closeFreeSpins = true;
            }
            StartCoroutine("freeSpinCoroutine");
        }
    }
    private void updateSpinsText()
    {
        freeSpinsTextMesh.text =noFreeSpins + (noFreeSpins != 1 ? " Free Spins Left" : " Free Spin Left");
        // amountFreeSpins holds tripled wins, so the text shows a third of it with "x3". Example:
        // 90 shows "Win 30 x3".
        freeSpinsWinningsMesh.text = "Win "+ (amountFreeSpins/3)  +" x3";
    }
    public bool checkFreeCoinsPeriod()
    {
        long millisInPeriod = SlotsPreferences.Instance.RechargePeriod;
        // Milliseconds left in the bonus period. Only a negative value means ready, so exactly 0
        // still shows "BONUS 00:00". Example: a 600000 ms period with 125000 ms gone shows "BONUS
        // 07:55". Minutes wrap at 60.
        long millisShown = millisInPeriod - ((DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond) -  SlotsPreferences.Instance.LastTime);
        long seconds = ((millisShown / 1000) % 60);
        long minutes = ((millisShown / (1000 * 60)) % 60);
        if (millisShown < 0)
        {
            bonusTextMesh.text = "BONUS READY" ;
            return true;
        }else
        {
            bonusTextMesh.text = "BONUS " + (minutes >= 10 ? minutes +"":"0"+minutes)  + ":" 
                + (seconds >= 10 ? seconds + "" : "0"+ seconds)  ;    
        }
        return false;
    }

    /// <summary>
    /// Called once per stopping wheel; the result is evaluated only after all wheels have reported.
    /// mWinning and nextSpinDelay are cleared on every call, so ProcessHit sees no win to count
    /// while the wheels are still stopping.
    /// </summary>
    public void onRotationFinished(ICollection symbolNames) {
        if (stopSource == null)
        {
            stopSource = AddAudio("sounds/reel_stop", false, true, 1f);
        }
        playSound(stopSource);
        reelsResult[reelCount++] = new String[symbolNames.Count];
        int symCount = 0;
        foreach (String name in symbolNames) {
            reelsResult[reelCount -1][symCount++] = name;
        }
        mWinning = 0;
        nextSpinDelay = 0;

        if (reelCount == reelObjects.Length)
        {
            ArrayList winResults = null;
            ArrayList freeSpins = null;
            // The bet is passed zero-based (betSum - 1). Three or more free-spin entries add 10
            // spins to the run, and a new run resets its winnings total.
            mWinning = ResultChecker.Instance.processResult(linesCount , reelsResult , betSum - 1 , out winResults, out freeSpins);
            if (freeSpins.Count> 2)
            {
                if(GameButtons.activeInHierarchy)
                {
                    StartCoroutine("uiFreeSpinsCoroutine",-1);
                }
                if(noFreeSpins == 0)
                {
                    amountFreeSpins = 0;
                }
                noFreeSpins += 10;
                closeFreeSpins = false;
            }
            if (noFreeSpins > 0)
            {
                // During free spins the win is tripled and the paid text is left to the run's
                // total.
                mWinning *= 3;
            }else
            {
                paidTextMesh.text = mWinning + "";
            }
            creditTextMesh.text = SlotsPreferences.Instance.Credits + "";

            reelSpinSource.Stop();
            if (mWinning > 0 && winResults != null)
            {
                // The next free spin waits 1.94 s per winning line so the line cycle can show
                // them.
                nextSpinDelay = (winResults.Count) * 1.94f;
                coinParticles.gameObject.SetActive(true);
                coinParticles.maxParticles = (int)mWinning;
                coinParticles.Play();
                StartCoroutine("closeParticles");
                StartCoroutine("WinLinesCoroutine", winResults);
                winningsAdded = 0;
                initialCredits = SlotsPreferences.Instance.Credits;
                // The stored balance takes the whole win now; ScoreCoroutine only animates the
                // text from initialCredits.
                SlotsPreferences.Instance.Credits += mWinning;
                if(noFreeSpins > 0)
                {
                    amountFreeSpins += mWinning;
                }
                StartCoroutine("ScoreCoroutine");
            }else
            {
                isRunning = false;
                checkShowMiniGame();
            }
            // This runs on both paths, so a free spin is scheduled even while the win is still
            // being counted.
            checkFreeSpin();
            if(noFreeSpins > 0 || closeFreeSpins)
            {
                updateSpinsText();
            }
        }
    }
    private static string ENABLE_LOGGING_ANDROID = "enable_logging";
}
