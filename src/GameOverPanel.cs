/*
 * Shows the end-of-game screen in two stages. show decides victory by comparing the signed-in
 * user's email with the first entry of the result list, then plays the victory or loss animation
 * and music. It then queues showPhb through GameObjectUtil.doWait with 3, which swaps the
 * animation for a ranked table. Awake sets the static Instance, and the back button hides the
 * panel and calls PlayerListController.CloseAllTimer.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameOverPanel : MonoBehaviour
{
    public static GameOverPanel Instance;

    public Image anim;
    public Image vicAnim;
    public Image losAnim;

    public Image bg;
    private Color colorVic = new Color(153/255f, 0, 0);
    private Color colorLose = new Color(51 / 255f, 51 / 255f, 51 / 255f);
    public GameObject victoryTitle;
    public GameObject loseTitle;

    public Transform sortPanel;
    public Button backToRoom;
    public GameObject item;
    private bool victory;
    List<GameOverVO> playerList;

    private void Awake()
    {
        backToRoom.onClick.AddListener(()=> {
            gameObject.SetActive(false);
            PlayerListController.CloseAllTimer();
        });
        Instance = this;
    }

    public void show(List<GameOverVO> gameOverList)
    {
        gameObject.SetActive(true);
        playerList = gameOverList;
        victory = GlobalData.USERVO.email.Equals(playerList[0].email);
        showAnim();
        // This runs as a coroutine on this panel, so hiding the panel with the back button before
        // it fires keeps the table from being built.
        StartCoroutine(GameObjectUtil.doWait(()=> {
            showPhb();
        },3));
        BgmButtonItem.Instance.endBgm();
    }

    private void showAnim()
    {
        bg.gameObject.SetActive(false);
        anim.gameObject.SetActive(true);
        vicAnim.gameObject.SetActive(victory);
        losAnim.gameObject.SetActive(!victory);
        if (victory)
        {
            SoundConfig.playMusic(SoundConfig.Instance.success);
        }
        else
        {
            SoundConfig.playMusic(SoundConfig.Instance.lose);
        }
    }

    private void showPhb()
    {
        bg.gameObject.SetActive(true);
        anim.gameObject.SetActive(false);
        victoryTitle.SetActive(victory);
        loseTitle.SetActive(!victory);
        bg.color = victory ? colorVic : colorLose;
        // The first copy of the item template is added unchanged as the header row, and one row
        // per player follows in list order.
        UIManager.Instance.ClearAllChild(sortPanel);
        GameObject titleGo = GameObject.Instantiate(item);
        titleGo.SetActive(true);
        titleGo.transform.SetParent(sortPanel);
        for (int i = 0; i < playerList.Count; i++)
        {
            GameObject it = GameObject.Instantiate(item);
            it.SetActive(true);
            Color rowColor = Color.white;
            // Only the signed-in user's row gets a faint white tint (alpha 0.1); every other row
            // is fully transparent.
            rowColor.a = GlobalData.USERVO.email.Equals(playerList[i].email) ? 0.1f : 0;
            it.GetComponent<Image>().color = rowColor;
            it.transform.GetChild(0).GetComponent<Text>().text = playerList[i].name;
            it.transform.GetChild(1).GetComponent<Text>().text = GlobalData.dictMap[playerList[i].identity].value;
            // Zero and gains get a plus sign: 5 shows "+5", 0 shows "+0" and -3 shows "-3".
            it.transform.GetChild(2).GetComponent<Text>().text = playerList[i].add >= 0? "+" + playerList[i].add:playerList[i].add+"";
            it.transform.GetChild(3).GetComponent<Text>().text = playerList[i].point+"";
            it.transform.SetParent(sortPanel);
        }
    }

}
