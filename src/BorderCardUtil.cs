/*
 * Refreshes highlight borders from GamePlayModel.PlayerStatus. Status 211 lights unused CP cards
 * in the given hand, 299 lights unused CG cards, and any other status clears every hand border.
 * Then the group1 border and the current player's life border are set for the same status.
 */
using Newtonsoft.Json;
using System;
using UnityEngine;

public class BorderCardUtil {


    internal static void showByStatus(Transform transform)
    {
        int status = GamePlayModel.Instance.PlayerStatus;
        if (status == 211 )
        {
            light(transform, "CP");
        }
        else if (status == 299)
        {
            light(transform, "CG");
        }
        else
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                // Every child of transform must carry a CardItemController, since its view is used
                // without a check.
                CardItemController item = transform.GetChild(i).GetComponent<CardItemController>();
                item.view.border.SetActive(false);
            }
        }

        BorderSubUtil.group1Border.SetActive(status == 242 || status == 202 || status == 281);
        if (BorderSubUtil.curPlayerView!=null) {
            BorderSubUtil.curPlayerView.lifeBorder.SetActive(status == 299);
        }
    }
    private static void light(Transform transform,string code) {
        for (int i = 0; i < transform.childCount; i++)
        {
            CardItemController item = transform.GetChild(i).GetComponent<CardItemController>();
            // Only a card with status 0 and exactly this code gets a border; every other card's
            // border is switched off.
            item.view.border.SetActive(item.model.CardVO.status == 0 && item.model.CardVO.code.Equals(code));
        }
    }
}
