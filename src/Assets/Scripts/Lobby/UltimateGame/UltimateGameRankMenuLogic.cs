/*
 * Ranking popup that waits one frame after start, then loads the group ranking list into
 * PlayerRankManager if it is not already cached. It clones the row template once per member in
 * list order, fills each row through the group-info Init and adds it to the grid before the grid
 * is repositioned. If the list is still null after loading, no rows are added.
 */
using System.Collections;
using RalbeTia.Models;
using UnityEngine;

public class UltimateGameRankMenuLogic : URMenuBase {

    public UIScrollView ScrollView;
    public UIGrid Grid;
    public UltimateGameRankItemLogic ItemPref;

    public override void onStart()
    {
        base.onStart();
        StartCoroutine(GetRankList());
    }

    IEnumerator GetRankList()
    {
        yield return null;

        if (PlayerRankManager.rankGroupList == null) yield return StartCoroutine(PlayerRankManager.Instance.GetGroupRankingList());
        if (PlayerRankManager.rankGroupList == null) yield break;
        PVPGroupPlayerInfo[] arr = PlayerRankManager.rankGroupList.members.ToArray();

        for (int i = 0, count = arr.Length; i < count; i++)
        {
            var newItem = ItemPref.gameObject.Clone();
            newItem.SetActive(true);
            UltimateGameRankItemLogic logic = newItem.GetComponent<UltimateGameRankItemLogic>();
            logic.Init(arr[i]);

            Grid.AddChild(newItem.transform);
            newItem.transform.localScale = Vector3.one;
        }

        Grid.repositionNow = true;
    }
}
