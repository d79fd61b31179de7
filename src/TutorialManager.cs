/*
 * Runs a scripted tutorial as one coroutine. It gives the player and two enemy crowds different
 * skins, then plays timed phases that move the player with LeanTween, swap idle and running clips,
 * reveal crowd members and change the message text. Pickups and the small enemy are tweened over
 * the same total time the player takes to reach them, so they arrive together and then hide.
 * PlayAnimation and PlayerAddChildren share the playerAnim, playerChildrenAnim and childCount
 * state set up in Start. At the end it shows the menu again and records in PlayerPrefs that the
 * tutorial was watched.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class TutorialManager : MonoBehaviour
{
    public Transform cameraTrans;
    public Transform chanseCamPos;
    public Transform playerTrans;
    public Transform playerModel;
    /// <summary>
    /// Captured in Start before any camera tween, so the camera can be moved back to it on the last
    /// leg.
    /// </summary>
    Vector3 originalCamPos;
    public TextMeshPro playerHealthText;
    public SpriteRenderer playerHealthBg;
    public SpriteRenderer playerIndicator;
    Animation playerAnim;
    Animation[] playerChildrenAnim;
    

    public Transform enemySmall;
    public Transform enemySmallModel;
    public TextMeshPro enemySmallHealthText;
    public SpriteRenderer enemySmallHealthBg;
    public SpriteRenderer enemySmallIndicator;

    public Transform enemyBig;
    public Transform enemyBigModel;
    public TextMeshPro enemyBigHealthText;
    public SpriteRenderer enemyBigHealthBg;
    public SpriteRenderer enemyBigIndicator;


    public string[] tutorialMsgs;
    public TextMeshProUGUI tutorialText;

    public GameObject commonMan1;
    public GameObject commonManGolden;

    public Transform[] childPositions;

    public Transform[] enemySmallChildPositions;
    public Transform[] enemyBigChildPositions;

    public Transform[] destinations;
    public float initialIdleTime;
    public float tutorial1MovementTime;

    public float secondIdleTime;
    public float tutorial2MovementTime;

    public float thirdIdleTime;
    public float tutorial3MovementTime;

    public float fourthIdleTime;
    public float tutorial4MovementTime;

    public float cameraMovementTime;
    public float cameraMovementTime2;
    public float finalDelay;

    /// <summary>
    /// Counts the child slots shown so far and is also the index of the next slot to show; the
    /// calls in Start add 1, 10 and 12, so childPositions needs at least 23 entries.
    /// </summary>
    int childCount = 0;

    // Start is called before the first frame update
    IEnumerator Start()
    {
        originalCamPos = cameraTrans.localPosition;
        yield return new WaitForSeconds(0.1f);
        tutorialText.text = tutorialMsgs[0];
        Skin skinToUse= SkinsManager.Instance.skins[SkinsManager.Instance.selectedSkinIndex];
        playerAnim= GameObject.Instantiate(skinToUse.runningModel, playerModel).GetComponent<Animation>();
        playerHealthText.text = "1";
        playerHealthText.color = skinToUse.textColor;
        playerHealthBg.color = skinToUse.color;
        playerIndicator.color = skinToUse.color;
        // Every slot gets a model up front, even slots whose object is still inactive, so
        // PlayAnimation can drive each one by index.
        playerChildrenAnim = new Animation[childPositions.Length];
        for (int i = 0; i < childPositions.Length; i++)
        {
            playerChildrenAnim[i]= GameObject.Instantiate(skinToUse.runningModel, childPositions[i]).GetComponent<Animation>();
        }
        Skin enemySmallSkin = skinToUse;
        // Skins are rerolled until they differ from the player's skin, so the skins list needs at
        // least two entries; the big enemy's loop below also excludes the small enemy's skin and
        // so needs three.
        while (enemySmallSkin == skinToUse)
        {
            int index = Random.Range(0, SkinsManager.Instance.skins.Count);
            enemySmallSkin = SkinsManager.Instance.skins[index];
        }
        enemySmallHealthText.text = "3";
        enemySmallHealthText.color = enemySmallSkin.textColor;
        enemySmallHealthBg.color = enemySmallSkin.color;
        enemySmallIndicator.color = enemySmallSkin.color;
        GameObject.Instantiate(enemySmallSkin.runningModel, enemySmallModel);
        for (int i = 0; i < enemySmallChildPositions.Length; i++)
        {
            GameObject.Instantiate(enemySmallSkin.runningModel, enemySmallChildPositions[i]);
        }
        Skin enemyBigSkin = skinToUse;
        while (enemyBigSkin == skinToUse || enemyBigSkin == enemySmallSkin)
        {
            int index = Random.Range(0, SkinsManager.Instance.skins.Count);
            enemyBigSkin = SkinsManager.Instance.skins[index];
        }
        enemyBigHealthText.text = "26";
        enemyBigHealthText.color = enemyBigSkin.textColor;
        enemyBigHealthBg.color = enemyBigSkin.color;
        enemyBigIndicator.color = enemyBigSkin.color;
        GameObject.Instantiate(enemyBigSkin.runningModel, enemyBigModel);
        for (int i = 0; i < enemyBigChildPositions.Length; i++)
        {
            GameObject.Instantiate(enemyBigSkin.runningModel, enemyBigChildPositions[i]);
        }

        // The duration is the idle time plus the first leg, and the player starts that leg after
        // the idle wait, so both reach destinations[0] at the same moment.
        LeanTween.move(commonMan1, destinations[0].position, initialIdleTime+tutorial1MovementTime).setOnComplete(() =>
        {
            commonMan1.SetActive(false);
        });
        // Spans the first two idle-and-move phases, ending when the player reaches
        // destinations[1].
        LeanTween.move(commonManGolden, destinations[1].position, initialIdleTime + tutorial1MovementTime + secondIdleTime + tutorial2MovementTime).setOnComplete(() =>
        {
            commonManGolden.SetActive(false);
        });
        // Spans the first three phases, so the small enemy vanishes when the player reaches it.
        LeanTween.move(enemySmall.gameObject, destinations[2].position, initialIdleTime + tutorial1MovementTime + secondIdleTime + tutorial2MovementTime+ thirdIdleTime + tutorial3MovementTime).setOnComplete(() =>
        {
            enemySmall.gameObject.SetActive(false);
        });
        PlayAnimation("Idle");
        yield return new WaitForSeconds(initialIdleTime);
        PlayAnimation("Running");
        // On arrival the callback adds crowd members, goes idle and shows the next message. The
        // coroutine waits the move time plus the next idle time, so that idle time counts from
        // arrival.
        LeanTween.move(playerTrans.gameObject, destinations[0].position, tutorial1MovementTime).setOnComplete(() =>
        {
            PlayerAddChildren(1);
            PlayAnimation("Idle");
            tutorialText.text = tutorialMsgs[1];
        });
        yield return new WaitForSeconds(tutorial1MovementTime+secondIdleTime);
        tutorialText.text = tutorialMsgs[2];
        PlayAnimation("Running");
        LeanTween.move(playerTrans.gameObject, destinations[1].position, tutorial2MovementTime).setOnComplete(() =>
        {
            PlayerAddChildren(10);
            PlayAnimation("Idle");
            tutorialText.text = tutorialMsgs[3];
        });
        yield return new WaitForSeconds(tutorial2MovementTime + thirdIdleTime);
        tutorialText.text = tutorialMsgs[4];
        PlayAnimation("Running");
        LeanTween.move(playerTrans.gameObject, destinations[2].position, tutorial3MovementTime).setOnComplete(() =>
        {            
            PlayerAddChildren(12);
            PlayAnimation("Idle");
            tutorialText.text = tutorialMsgs[5];
        });

        yield return new WaitForSeconds(tutorial3MovementTime);
        // Eases the camera to chanseCamPos; message 6 appears only once the camera gets there.
        LeanTween.moveLocal(cameraTrans.gameObject, chanseCamPos.localPosition, cameraMovementTime).setEaseInOutQuad().setOnComplete(()=> {
            tutorialText.text = tutorialMsgs[6];
        });
        yield return new WaitForSeconds(cameraMovementTime);
        yield return new WaitForSeconds(fourthIdleTime);
        // Targets the position the camera already holds, so the camera stays put for
        // cameraMovementTime while message 7 shows.
        LeanTween.moveLocal(cameraTrans.gameObject, chanseCamPos.localPosition, cameraMovementTime);
        tutorialText.text = tutorialMsgs[7];
        yield return new WaitForSeconds(cameraMovementTime);
        // The camera returns to its start while the player runs the fourth leg at the same time.
        LeanTween.moveLocal(cameraTrans.gameObject, originalCamPos, cameraMovementTime2);
        PlayAnimation("Running");
        LeanTween.move(playerTrans.gameObject, destinations[3].position, tutorial4MovementTime).setOnComplete(() =>
        {
            PlayAnimation("Idle");
            tutorialText.text = tutorialMsgs[8];
        });
        // finalDelay is used twice: message 9 appears finalDelay after arrival, and the menu
        // returns after a second finalDelay.
        yield return new WaitForSeconds(tutorial4MovementTime + finalDelay);
        tutorialText.text = tutorialMsgs[9];
        yield return new WaitForSeconds(finalDelay);
        UiManager.Instance.mainCanvas.gameObject.SetActive(true);
        GameState.Instance.SetState(GameStates.MENU_SCREEN, true);
        UiManager.Instance.playTutorial.SetActive(false);
        // The flag is written and saved at once, only after the full sequence has played.
        PlayerPrefs.SetInt("watchedGameTutorial", 1);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Plays the clip on the main model and on every child slot, including slots that are still
    /// hidden, so newly shown children are already in step.
    /// </summary>
    void PlayAnimation(string anim)
    {
        playerAnim.Play(anim);
        for (int i = 0; i < childPositions.Length; i++)
        {
            playerChildrenAnim[i].Play(anim);
        }       
    }
    /// <summary>
    /// Shows the next num slots in order and sets the health text to the children plus the player.
    /// Traced through Start: 1, then 2, 12 and 24.
    /// </summary>
    void PlayerAddChildren(int num)
    {
        for (int i = 0; i < num; i++)
        {
            childPositions[childCount++].gameObject.SetActive(true);
        }
        playerHealthText.text = (childCount+1).ToString();
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
