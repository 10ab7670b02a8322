using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SmartLocalization.Editor;
using SmartLocalization;
using SmartLocalization.PluralizationRules;
using System;

public class PlayDialog : Dialog {

	[SerializeField]
	private FriendListArea 			LevelFriendsListScrollableArea;
	[SerializeField]
	private SwordPanel				PanelSword;
	[SerializeField]
	private InfoLevelDialog			DialogInfoLevel;
	[SerializeField]
	private	LocalizedTextMesh		TxtLevel;
	[SerializeField]
	private	LocalizedTextMesh		TxtLevelDesc;
	[SerializeField]
	private tk2dSprite				SpriteIcon;
	[SerializeField]
	private PanelArea				PanelGoldLives;
	[SerializeField]
	private EasyFontTextMesh		TxtOrdersCount;
	[SerializeField]
	private GameObject				ObjOrders;

	private int						level;
	private LevelController.ModeType	LevelInfoData;

	IEnumerator Start () {
		startPosition = new Vector3(600, 960, startPosition.z);
		PanelSword.OnStatusChanged += OnSwordStatusChanged;
		gameObject.SetActive(false);
		DialogInfoLevel.gameObject.SetActive(false);
		LevelFriendsListScrollableArea.gameObject.SetActive(false);
		PanelSword.gameObject.SetActive(false);

		yield return 0;
	}

	protected override void OnShow()
	{
		base.OnShow();
		LevelFriendsListScrollableArea.Init(level);
		LevelFriendsListScrollableArea.Show();

		PanelSword.ShowSmall();
		PanelSword.SetTopButtonClickHandler(gameObject, "OnSwordOpenPressed");
	}

	protected override void OnHide()
	{
		base.OnHide();

	}

	public void Init(int level)
	{
		this.level 		= level;

		TxtLevel.ChangeText(String.Format(LanguageManager.Instance.GetTextValue("Common.Level"), level));
	
		LevelController CurrentLevel 	= ScriptLevelUpdater.GetLevel(level);
		LevelInfoData 					= CurrentLevel.LevelMode;

		TxtOrdersCount.gameObject.SetActive(false);
		if (LevelInfoData == LevelController.ModeType.OrderByCount) 
		{
			SpriteIcon.SetSprite("orders_icon");
			TxtOrdersCount.gameObject.SetActive(true);
			TxtOrdersCount.Text = CurrentLevel.OrdersCount.ToString() + "x";
			SetOrders(CurrentLevel);
		}
		else if (LevelInfoData == LevelController.ModeType.Count || LevelInfoData == LevelController.ModeType.Target)
		{
			SpriteIcon.SetSprite("score_icon");
			TxtLevelDesc.gameObject.SetActive(true);
			ObjOrders.SetActive(false);
			string count 		= LanguageManager.Instance.GetTextValue("Game.StartText.Count");
			TxtLevelDesc.ChangeText(String.Format(count, CurrentLevel.ScoreTarget));

		}
		else if (LevelInfoData == LevelController.ModeType.LivesByCount)
		{
			TxtLevelDesc.gameObject.SetActive(true);
			TxtLevelDesc.ChangeText(LanguageManager.Instance.GetTextValue("Game.StartText.Waste"));
			SpriteIcon.SetSprite("xxx_icon");
			ObjOrders.SetActive(false);
		}
	}

	private void SetOrders(LevelController levelData)
	{
		bool isDiffOrders = false;
		for (int i = 0; i < levelData.LevelOrder.Length; i++)
		{
			if (i > 0)
				if (levelData.LevelOrder[i] != levelData.LevelOrder[i-1])
				{
					isDiffOrders = true;
					break;
				}
		}
		if (isDiffOrders)
		{
			TxtLevelDesc.gameObject.SetActive(true);
			TxtLevelDesc.ChangeText(LanguageManager.Instance.GetTextValue("Game.StartText.Orders"));
			ObjOrders.SetActive(false);
		}
		else
		{
			TxtLevelDesc.gameObject.SetActive(false);
			ObjOrders.SetActive(true);
			int count = 0;
			for (int i = 0; i < ObjOrders.transform.childCount; i++)
			{
				ObjOrders.transform.GetChild(i).gameObject.SetActive(true);
			}
			foreach (FormationItem.ItemType type in Enum.GetValues(typeof(FormationItem.ItemType)))
			{
				int value = ScriptOrder.GetItemCountInOrder(levelData.LevelOrder[0], type);
				if (value > 0)
				{
					ScriptItem item = ObjOrders.transform.GetChild(count).GetComponent<ScriptItem>();
					item.ItemType = type;
					EasyFontTextMesh text = ObjOrders.transform.GetChild(count).FindChild("text").GetComponent<EasyFontTextMesh>();
					text.Text = value.ToString();
					count++;
				}
			}
			for (int i = count; i < ObjOrders.transform.childCount; i++)
			{
				ObjOrders.transform.GetChild(i).gameObject.SetActive(false);
			}

			switch (count)
			{
			case 1:
				ObjOrders.transform.GetChild(0).transform.localPosition = SetXOrder(ObjOrders.transform.GetChild(0).transform.localPosition, 0);
				break;
			case 2:
				ObjOrders.transform.GetChild(0).transform.localPosition = SetXOrder(ObjOrders.transform.GetChild(0).transform.localPosition, -30);
				ObjOrders.transform.GetChild(1).transform.localPosition = SetXOrder(ObjOrders.transform.GetChild(1).transform.localPosition, 30);
				break;
			case 3:
				ObjOrders.transform.GetChild(0).transform.localPosition = SetXOrder(ObjOrders.transform.GetChild(0).transform.localPosition, -60);
				ObjOrders.transform.GetChild(1).transform.localPosition = SetXOrder(ObjOrders.transform.GetChild(1).transform.localPosition, 0);
				ObjOrders.transform.GetChild(2).transform.localPosition = SetXOrder(ObjOrders.transform.GetChild(2).transform.localPosition, 60);
				break;
			case 4:
				ObjOrders.transform.GetChild(0).transform.localPosition = SetXOrder(ObjOrders.transform.GetChild(0).transform.localPosition, -90);
				ObjOrders.transform.GetChild(1).transform.localPosition = SetXOrder(ObjOrders.transform.GetChild(1).transform.localPosition, -30);
				ObjOrders.transform.GetChild(2).transform.localPosition = SetXOrder(ObjOrders.transform.GetChild(2).transform.localPosition, 30);
				ObjOrders.transform.GetChild(3).transform.localPosition = SetXOrder(ObjOrders.transform.GetChild(3).transform.localPosition, 90);
				break;
			case 5:
				ObjOrders.transform.GetChild(0).transform.localPosition = SetXOrder(ObjOrders.transform.GetChild(0).transform.localPosition, -120);
				ObjOrders.transform.GetChild(1).transform.localPosition = SetXOrder(ObjOrders.transform.GetChild(1).transform.localPosition, -60);
				ObjOrders.transform.GetChild(2).transform.localPosition = SetXOrder(ObjOrders.transform.GetChild(2).transform.localPosition, 0);
				ObjOrders.transform.GetChild(3).transform.localPosition = SetXOrder(ObjOrders.transform.GetChild(3).transform.localPosition, 60);
				ObjOrders.transform.GetChild(4).transform.localPosition = SetXOrder(ObjOrders.transform.GetChild(4).transform.localPosition, 120);
				break;
			}
		}
	}

	private Vector3 SetXOrder(Vector3 source, float value)
	{
		return new Vector3(value, source.y, source.z);
	}

	private void OnSwordStatusChanged(SwordPanel panel)
	{
		if (panel.CurrentState == SwordPanel.State.BigToSmall)
		{
			ShowDialog();
			PanelGoldLives.SlideDown();
		}
	}

	/*##########################################
	// Callback of onClick from Button_Play
	##########################################*/
	private void
	onPlayPressed()
	{
		LevelFriendsListScrollableArea.Hide();
		PanelSword.HideSmall();
		PanelGoldLives.HidePanel();

		Analytics.LogLevelPlay(level, 0);
		ResultState = Result.PlayOn;
		PlayerData.AddTryCharge(level);
	}

	/*##########################################
	// Callback of onClick from Button_Info
	##########################################*/
	void
	onInfoPressed() 
	{
		LevelFriendsListScrollableArea.Hide();
		PanelSword.HideSmall();

		DialogInfoLevel.InitCook(new ScriptCook.Type[]{ScriptCook.Type.Tutorial});
		DialogInfoLevel.InitLevelMode(LevelInfoData);
		DialogInfoLevel.ShowDialog();
	}

	/*##########################################
	// Callback of onClick from Bottom_X
	##########################################*/
	public void
	onXPressed()
	{
		ResultState = Result.Close;
		LevelFriendsListScrollableArea.Hide();
		PanelSword.HideSmall();
	}

	/*##########################################
	// Callback of onClick for Sword
	##########################################*/
	private void
	OnSwordOpenPressed()
	{
		ResultState = Result.Sword;
		LevelFriendsListScrollableArea.Hide();
		PanelGoldLives.SlideUp();
		PanelSword.Show(false, false, null, false, 0.2f);
	}
}
