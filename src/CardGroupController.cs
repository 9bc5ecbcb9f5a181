/*
 * Connects the deck area to the model and the server: model card-list events drive CardGroupView,
 * and the view's two requests go to GamePlayService. A draw takes two calls. DrawCardRequest asks
 * for a card and keeps its index, then DrawCard, raised when the turn animation ends, sends that
 * index back.
 */
using Newtonsoft.Json;
using UnityEngine;

public class CardGroupController : MonoBehaviour {

    private CardGroupView view;


    private GamePlayService gamePlayService;
    /// <summary>
    /// Set from the latest getDrawCard reply and reused by DrawCard, so it stays 0 until the first
    /// reply arrives.
    /// </summary>
    private int index;
    private CardVO cardVO;

    private GamePlayModel model = GamePlayModel.Instance;

    void Awake () {
        this.gamePlayService = new GamePlayService();
        this.view = this.transform.GetComponent<CardGroupView>();
        model.CardList1OnChange += view.CardList1OnChange;
        model.CardList2OnChange += view.CardList2OnChange;
        model.CardList3OnChange += view.CardList3OnChange;
        this.view.DrawCardRequest += DrawCardRequest;
        this.view.DrawCard += DrawCard;
    }

    void OnDestroy () {
        model.CardList1OnChange -= view.CardList1OnChange;
        model.CardList2OnChange -= view.CardList2OnChange;
        model.CardList3OnChange -= view.CardList3OnChange;
    }

    private void DrawCard()
    {
        gamePlayService.drawCard(this.index);
    }

    private void DrawCardRequest()
    {
        SoundConfig.playMusic(SoundConfig.Instance.DrawCard);
        // In status 281 or 254 the click answers the pending prompt instead of drawing, so no new
        // index is stored.
        if (model.PlayerStatus == 281)
        {
            gamePlayService.qy281("yes");
            return;
        } else if (model.PlayerStatus == 254) {
            gamePlayService.my253("1");
            return;
        }
        gamePlayService.getDrawCard(delegate (object res)
        {
            RoomPlayerDrawCardMsg msg = JsonConvert.DeserializeObject<RoomPlayerDrawCardMsg>(res.ToString());
            this.index = msg.index;
            this.cardVO = msg.cardVO;
            // Only after the reply arrives does the reveal start, so index and cardVO are always
            // set before CardTurnItem can raise DrawCard for this draw.
            this.view.getDrawCard(cardVO);
        }, delegate (string error)
        {
            TipsItem.Instance.show(error);
        });
    }

}
