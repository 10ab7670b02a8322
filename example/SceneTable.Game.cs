using UnityEngine;

public static partial class SceneTable
{
	static void RegisterGame()
	{
		Host.Scenes["sceneGame"] = Game;
	}

	static void Game()
	{
		// The dialogs start active, as in the scene: GameController.Start hides most of them one
		// frame later and the play and Facebook dialogs hide themselves; the no-lives dialog waits
		// hidden.
		Host.Bind(typeof(GameController), "levelCompletedDialog", typeof(LevelCompletedDialog));
		Host.Bind(typeof(GameController), "expiredDialog", typeof(ExpiredDialog));
		Host.Bind(typeof(GameController), "playDialog", typeof(PlayDialog));
		Host.Bind(typeof(GameController), "pauseDialog", typeof(PausedDialog));
		Host.Bind(typeof(GameController), "noLivesDialog", typeof(NoLivesDialog), false);
		// The tutorial cook is off until the game shows it (Escape and losing focus look at it).
		Host.Bind(typeof(GameController), "tutorialKuchar", typeof(ScriptCook), false);
		// One camera: items fly at depths 0 to 5000 in front of it, the blade 10 units out, one
		// unit a pixel of the 1280 x 800 screen.
		GameObject camera = MainCamera();
		camera.transform.position = new Vector3(0f, 0f, -400f);
		Camera lens = camera.GetComponent<Camera>();
		lens.orthographicSize = 400f;
		lens.farClipPlane = 6000f;
		camera.AddComponent<ScriptShake>();
		// One dim overlay for every dialog.
		Root<ScriptDimm>();
		// The level finds these by type when it starts: the bars are awake by then; the bonus
		// effects wake after it, which switches them off until a bonus starts them.
		Root<ScriptBackground>();
		// The score bar's target fill sits in a group of its own, which the bar hides and shows.
		ScriptScorebar scorebar = Root<ScriptScorebar>();
		GameObject target = new GameObject("target");
		target.transform.parent = scorebar.transform;
		GameObject fill = new GameObject("targetFillSprite");
		fill.transform.parent = target.transform;
		Assign(scorebar, "targetFillSprite", fill.AddComponent<tk2dClippedSprite>());
		Root<ScriptCountbar>();
		Root<ScriptLifebar>();
		// The order card that the orders copy: its wrong-ingredient slot is an object of its own,
		// which the card shows and hides.
		OrdersController orders = Root<OrdersController>();
		GameObject card = new GameObject("Order");
		card.transform.parent = orders.transform;
		card.SetActive(false);
		GameObject slot = new GameObject("WrongIngredientSlot");
		slot.transform.parent = card.transform;
		GameObject wrong = new GameObject("wrongIngredient");
		wrong.transform.parent = slot.transform;
		ScriptOrder order = card.AddComponent<ScriptOrder>();
		Assign(order, "wrongIngredient", wrong.AddComponent<ScriptOrderItem>());
		Assign(orders, "orderPrefab", order);
		// One coins-and-lives panel, one sword panel and one friends' ranking, which the play dialog
		// and the game share.
		Root<PanelArea>();
		Root<SwordPanel>();
		Root<FriendListArea>();
		SwordIcon();
		// One coin store, hidden until a panel or dialog opens it.
		Root<BuyDialog>().gameObject.SetActive(false);
		// The chain effect fades its sprites and plays one sound a chain level.
		ScriptBlitzEffect blitz = Root<ScriptBlitzEffect>();
		new GameObject("stripe").AddComponent<tk2dSprite>().transform.parent = blitz.transform;
		Assign(blitz, "chainSounds", new AudioClip[6]);
		// The score texts keep apart by their boxes, within the screen.
		TextController texts = Root<TextController>();
		Assign(texts, "size", new Vector2(1280f, 800f));
		Assign(texts, "comboTextPrefab", Resources.Load<ScriptComboText>("Prefabs/ComboText"));
		Assign(texts, "criticalTextPrefab", Resources.Load<ScriptCriticalText>("Prefabs/CriticalText"));
		Assign(texts, "coinsTextPrefab", Resources.Load<ScriptCoinsText>("Prefabs/CoinsText"));
		Assign(texts, "deflectTextPrefab", Resources.Load<ScriptDeflectText>("Prefabs/DeflectText"));
		GameController game = Root<GameController>();
		// Prefabs that the game clones: the blade (its trail is the renderer that it narrows and
		// widens) and the flash of a critical cut.
		Assign(game, "bladePrefab", Resources.Load<ScriptBlade>("Prefabs/Blade"));
		Assign(game, "criticalFlash", Resources.Load<ScriptCriticalFlash>("Prefabs/CriticalFlash"));
		Root<ScriptBonusFreeze>();
		Root<ScriptBonusFreedom>();
		Root<ScriptBonusDouble>();
		Root<ScriptBonusFrenzy>();
	}
}
