/*
 * Connects the room status panel to GamePlayModel and the game service. Model events redraw the
 * panel, and room, owner and player status changes all share one redraw handler. The ready,
 * cancel, start, exit and AI-count controls send requests through a GamePlayService created in
 * Awake. The four game buttons and the degree and sequence labels start hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class RoomStatusController : MonoBehaviour
{
    private RoomStatusView view;
    private GamePlayModel model = GamePlayModel.Instance;
    private GamePlayService gamePlayService;
    private void Awake()
    {
        // GameObject.Find only finds active objects, so an active object named RoomStatusContainer
        // must exist when Awake runs.
        view = GameObject.Find("RoomStatusContainer").GetComponent<RoomStatusView>();
        gamePlayService =new GamePlayService();

        model.RoomStatusOnChange+= view.RoomStatusOnChange;
        model.IsOwnerOnChange+= view.RoomStatusOnChange;
        model.PlayerStatusOnChange+= view.RoomStatusOnChange;
        model.RoomSeqOnChange+= view.RoomSeqOnChange;
        model.RoomDegreeOnChange+= view.RoomDegreeOnChange;
        model.RoomBottomOnChange+= view.RoomBottomOnChange;

        model.ViewInit += view.ViewInit;

        view.btnReady.onClick.AddListener(() => { gamePlayService.playerStatus(1); });
        view.btnReadyCancel.onClick.AddListener(() => { gamePlayService.playerStatus(0); });
        view.btnStartGame.onClick.AddListener(() => { gamePlayService.startGame(); });
        view.btnExitGame.onClick.AddListener(ExitGame);
        view.SetAiNum += SetAiNum;
        view.degree.gameObject.SetActive(false);
        view.sequence.gameObject.SetActive(false);
        view.btnReady.gameObject.SetActive(false);
        view.btnReadyCancel.gameObject.SetActive(false);
        view.btnStartGame.gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        model.RoomStatusOnChange-= view.RoomStatusOnChange;
        model.IsOwnerOnChange-= view.RoomStatusOnChange;
        model.PlayerStatusOnChange-= view.RoomStatusOnChange;
        model.RoomSeqOnChange-= view.RoomSeqOnChange;
        model.RoomDegreeOnChange-= view.RoomDegreeOnChange;
        model.RoomBottomOnChange-= view.RoomBottomOnChange;
        model.ViewInit -= view.ViewInit;
    }

    private void SetAiNum(int num)
    {
        gamePlayService.setAiNum(num);
    }

    private void ExitGame()
    {
        // Both branches call leaveRoom and pop the current panel once the callback returns; at
        // RoomStatus 2 a log line is added.
        if (model.RoomStatus == 2)
        {
            Debug.Log("游戏中退出");
            gamePlayService.leaveRoom((res) =>
            {
                UIManager.Instance.PopPanel();
            });
        } else {
            gamePlayService.leaveRoom((res) =>
            {
                UIManager.Instance.PopPanel();
            });
        }
        
    }

    private void Start()
    {
    }

    private void Update()
    {

    }
}
