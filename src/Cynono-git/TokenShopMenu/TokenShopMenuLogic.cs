/*
 * Runs a token shop menu: on start it shows the player's token count, loads the shop item list
 * from the server and builds one grid entry per item. The lucky button spends a fixed number of
 * tokens on a server lottery. On success the rewards are applied to UserData, the local token
 * count is reduced and redrawn, and an onUseToken event and task reports are sent. The item list
 * lives in a static field shared by every instance, so later openings reuse it instead of
 * requesting it again.
 */
using UnityEngine;
using RalbeTia.Models;
using System.Collections;
using System.Collections.Generic;
using RestSharp.Deserializers;
using Spark;

public class TokenShopMenuLogic : URMenuBase {

	public static string EVENT_USE_TOKEN = "onUseToken";
	/// <summary>
	/// Token price of one lucky draw; both the local affordability check and the deduction after a
	/// successful draw use it, so 500 tokens in hand become 0.
	/// </summary>
	private const int LUCKY_TOKEN_NUM = 500;
	public GameObject itemPrefab;
	public UILabel tokenNum;
	public UILabel btnLuckyCost;

	public UIGrid grid;

	/// <summary>
	/// Stays null until the first load completes; InitShop only sends the request while it is null.
	/// </summary>
	private static List<TokenItemData> data;
	public override void onStart()
	{
		base.onStart();
		UpdateUITokenNum();
		StartCoroutine(InitShop());
		SparkSingleton<GuideManagerEx>.Instance.ActiveGuide (GuideManagerEx.GuideId.ID2243, null);
	}

	IEnumerator InitShop()
	{
		if (data == null) {
			yield return StartCoroutine(SparkSingleton<URRestClient>.Instance.getItemCost(2,(result)=>{
				var restSharpJsondeserializer = new JsonDeserializer();
				// The response is a JSON object keyed by string; only its values are kept, in the
				// dictionary's enumeration order, which becomes the grid order.
				data = new List<TokenItemData>(restSharpJsondeserializer.Deserialize<Dictionary<string,TokenItemData>>(result).Values);
			}));
		}
		ShowItem ();

	}

	void InitBtnLucky()
	{
		List<TokenItemData> lucky = GetColumnData(TokenItemData.ColumnType.LuckyBtn);
		TokenItemData nowData;
		// Zero or several lucky rows fall back to a built item priced at LUCKY_TOKEN_NUM, so the
		// label still reads 500.
		if (lucky.Count != 1) {
			SparkLog.LogError ("no or more than one lucky data return:"+lucky.Count);
			nowData = new TokenItemData();
			nowData.id = 13;
			nowData.discount = 100;
			nowData.column = 4;
			nowData.price = LUCKY_TOKEN_NUM;
		} else {
			nowData = lucky [0];
		}

		btnLuckyCost.text = nowData.price.ToString ();
	}

	List<TokenItemData> GetColumnData(TokenItemData.ColumnType type)
	{
		List<TokenItemData> columnData = new List<TokenItemData> ();
		for (int i = 0; i < data.Count; i++) {
			if (data [i].column == (int)type) {
				columnData.Add (data [i]);
			}
		}
		return columnData;
	}

	public void UpdateUITokenNum() 
	{
		tokenNum.text = UserData.Instance.GetItemNum (ItemType.token).ToString();
	}

	public override void OnClick(GameObject btn)
	{
		// While OnClickEnable is false, clicks are dropped before base handling runs.
		if (!OnClickEnable) {
			return;
		}
		base.OnClick(btn);
		switch (btn.name)
		{
		case "btnLucky":
			GetGiftnimation(); 
			break;
		case "btnGetToken":
			SparkSingleton<UIManager>.Instance.popMenu<GetTokenMenu>("GetTokenMenu",true);
			break;
		default:
			break;
		}
	}

	void GetGiftnimation()
	{
		// This is checked locally before any request: with 499 tokens the message pops and neither
		// the gift box menu nor the lottery starts.
		if(LUCKY_TOKEN_NUM > UserData.Instance.GetItemNum(ItemType.token)){
			SparkSingleton<UIManager>.Instance.PopCommonMenu("徽章不足");
			return ;
		}
		GiftBoxMenuLogic giftboxMenu = SparkSingleton<UIManager>.Instance.popMenu<GiftBoxMenuLogic>("GiftBoxMenu",true);
		StartCoroutine (GetRondomItem (giftboxMenu));

	}

	IEnumerator GetRondomItem(GiftBoxMenuLogic giftMenu)
	{
		yield return StartCoroutine(SparkSingleton<URRestClient>.Instance.doTokenLottery(result=>{
			if (result.Success) {
				StartCoroutine(openBox(result));
				UserDataExt.processUpperbarItems(UserData.Instance,result.Gold,result.Diamond,result.Energy,result.Stamia);
				UserDataExt.processSpecialItems(UserData.Instance,result.Rewards,result.Equips);

				// The fixed cost is taken off the locally held count after the rewards are
				// applied, and the label is then redrawn from that count.
				int behaveTokenNum = UserData.Instance.GetItemNum(ItemType.token);
				behaveTokenNum -= LUCKY_TOKEN_NUM;
				UserData.Instance.SetItemNum(ItemType.token,behaveTokenNum);
				UpdateUITokenNum();
				this.PostEvent (EVENT_USE_TOKEN,EVENT_USE_TOKEN,null);
				SparkSingleton<DailyTaskManager>.Instance.ReportTaskStatus();
				SparkSingleton<GrowthTaskManager2>.Instance.ReportTaskStatus();

			}else{
				SparkSingleton<UIManager>.Instance.PopCommonMenu (result.Message);
			}
		}));
	}

	IEnumerator openBox(RewardResult reward){
		GiftBoxMenuLogic gbm = SparkSingleton<UIManager>.Instance.popMenu<GiftBoxMenuLogic> ("GiftBoxMenu", true);

		// The trophies menu only appears once the wait on the gift box menu completes.
		yield return StartCoroutine(EventWaiter.Wait(gbm));
		TrophiesMenuLogic menu = SparkSingleton<UIManager>.Instance.popMenu<TrophiesMenuLogic> ("PveTrophiesMenu", true);
		menu.setTrophies (reward.Rewards, null);
	}

	IEnumerator showRewards(List<BagItem> rewards){
		List<BagItem> all = rewards.FindAll(s => s.quantity>0);
		TrophiesMenuLogic trophicsMenu = SparkSingleton<UIManager>.Instance.popMenu<TrophiesMenuLogic>("PveTrophiesMenu",true);
		trophicsMenu.toSelectLevel = false;
		trophicsMenu.setTrophies (all, null);
		yield return StartCoroutine(EventWaiter.Wait(trophicsMenu));
	}

	void ShowItem()
	{
		for (int i = 0; i < data.Count; i++)
		{
			// Each clone is activated and its scale reset to one before it is parented under the
			// grid; repositionNow is set once after the loop so the grid lays out all entries
			// together.
			var item = itemPrefab.Clone();
			item.SetActive(true);
			item.transform.localScale = Vector3.one;
			item.GetComponent<UIShowTokenCostItem>().ShowItem(data[i]);
			item.setParent(grid.transform,1.0f);
		}
		grid.repositionNow = true;
	}

	void RemoveAllChild(UIGrid uiGrid)
	{
		int count = uiGrid.GetChildList ().Count;
		for (int i = 0; i < count; i++) {
			Transform child = uiGrid.transform.GetChild (i);
			uiGrid.RemoveChild (child);
			GameObject.Destroy (child.gameObject);
		}
	}

}
