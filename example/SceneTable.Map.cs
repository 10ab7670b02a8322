using System;
using UnityEngine;

public static partial class SceneTable
{
	// The map has one waypoint per level and a last, closed one; a gate opens each country of 18
	// levels.
	const int Waypoints = 127;
	static readonly int[] Gates = { 19, 37, 55, 73, 91, 109 };

	static void RegisterMap()
	{
		Host.Scenes["sceneMap"] = Map;
		// Bound once, so that every scene finds them whichever loads first.
		Host.Bind(typeof(PanelArea), "noLivesDialog", typeof(NoLivesDialog));
		Host.Bind(typeof(NoLivesDialog), "askDialog", typeof(AskDialog));
		Host.Bind(typeof(NoLivesDialog), "inviteDialog", typeof(InviteDialog));
		// Input blockers are off until a script raises one.
		Hidden(typeof(SceneControllerMap), "InputBlocker");
		Hidden(typeof(TutorialScript), "InputBlocker");
		Hidden(typeof(SwordPanel), "InputBlocker");
		Hidden(typeof(PizzaMenuDialog), "InputBlocker");
	}

	static void Map()
	{
		SceneControllerMap map = Root<SceneControllerMap>();
		// The map's buttons are two objects; the swords button badges the sword panel's flag.
		SmallMapButton swords = new GameObject("ButtonSwords").AddComponent<SmallMapButton>();
		Assign(swords, "IsNotificationIcon", true);
		swords.KEY_NOTIFICATION = "not_swordIconMap";
		Assign(map, "ButtonSwords", swords);
		Assign(map, "ButtonLeaderboard", new GameObject("ButtonLeaderboard").AddComponent<SmallMapButton>());
		// Objects that several scripts point at are one object in the scene: the stand-in gives
		// every field of their type these roots. The dialogs start active and the scripts switch
		// them off, as in the scene.
		Root<TutorialScript>();
		Root<PanelArea>();
		Root<ScriptDimm>();
		SwordPanel sword = Root<SwordPanel>();
		// The ability tiles of the sword panel; the panel always hides tile 6 (Lives, not sold).
		SwordController.Type[] types = { SwordController.Type.Freeze, SwordController.Type.Double, SwordController.Type.Pumpkin, SwordController.Type.Deflect, SwordController.Type.Freedom, SwordController.Type.Combo, SwordController.Type.Lives, SwordController.Type.Critical, SwordController.Type.Money, SwordController.Type.Vajce, SwordController.Type.Bubble };
		FeatureSetter[] tiles = new FeatureSetter[types.Length];
		for (int i = 0; i < types.Length; i++)
		{
			GameObject tile = new GameObject("Tile" + types[i]);
			tile.transform.parent = sword.transform;
			tiles[i] = tile.AddComponent<FeatureSetter>();
			Assign(tiles[i], "Type", types[i]);
			// The selection outline runs through twelve points around the tile.
			GameObject selector = new GameObject("Selector");
			selector.transform.parent = tile.transform;
			SelectorSwordItem outline = selector.AddComponent<SelectorSwordItem>();
			Assign(outline, "Points", new GameObject[12]);
			Assign(tiles[i], "selectorTrail", outline);
		}
		Assign(sword, "TreeIcons", tiles);
		SwordIcon();
		Root<PlayDialog>();
		Root<NoLivesDialog>();
		Root<BuyDialog>();
		Root<FacebookDialog>();
		Root<UnlockDialog>();
		Root<InfoLevelDialog>();
		Root<NewFeatureDialog>();
		PizzaMenuDialog pizzeria = Root<PizzaMenuDialog>();
		// The recipe row the pizzeria copies: up to five ingredients each.
		GameObject row = new GameObject("PizzaItem");
		row.transform.parent = pizzeria.transform;
		PizzaMenuItem item = row.AddComponent<PizzaMenuItem>();
		Assign(item, "ItemsIcons", new ScriptItem[5]);
		Assign(item, "ItemsTexts", new EasyFontTextMesh[5]);
		Assign(pizzeria, "objPizzaItem", item);
		Root<AskDialog>();
		// The leaderboard panel and its dialog point at each other. A country row is its own button;
		// the global row stands in a holder that the panel pins under the top strip.
		LeaderboardCountryPanel countries = Root<LeaderboardCountryPanel>();
		Assign(countries, "CountryItem", CountryRow("CountryItem", countries.transform));
		GameObject global = new GameObject("Global");
		global.transform.parent = countries.transform;
		Assign(countries, "GlobalItem", CountryRow("GlobalItem", global.transform));
		Root<LeaderboardDialog>();
		// Nothing on the map hides the invite dialog: it waits hidden.
		Root<InviteDialog>().gameObject.SetActive(false);
		MainCamera();
		Root<tk2dUIScrollableArea>().ContentLength = Waypoints * 100f;
		Transform path = Root<WayPointsController>().transform;
		for (int level = 1; level <= Waypoints; level++)
		{
			GameObject point = new GameObject("WayPoint" + level);
			point.transform.parent = path;
			point.transform.localPosition = new Vector3(0f, level * 100f, 0f);
			WayPointAttribs attribs = point.AddComponent<WayPointAttribs>();
			bool gate = Array.IndexOf(Gates, level) >= 0;
			attribs.Level = level;
			attribs.State = WayPointAttribs.PointState.Inactive;
			Assign(attribs, "Open", !gate);
			Assign(attribs, "Locked", gate);
			Assign(attribs, "LastLevel", level == Waypoints);
			// The player stands on the level, or before it while its gate is shut.
			attribs.PlayerPosition = new GameObject("PlayerPosition");
			attribs.PlayerPosition.transform.parent = point.transform;
			attribs.GatePlayerPosition = new GameObject("GatePlayerPosition");
			attribs.GatePlayerPosition.transform.parent = point.transform;
			attribs.GatePlayerPosition.transform.localPosition = new Vector3(0f, -50f, 0f);
			// One material per level mode.
			Assign(attribs, "materials", new Material[9]);
		}
	}

	static LeaderboardCountrySetter CountryRow(string name, Transform parent)
	{
		GameObject row = new GameObject(name);
		row.transform.parent = parent;
		LeaderboardCountrySetter setter = row.AddComponent<LeaderboardCountrySetter>();
		Assign(setter, "UIButton", row.AddComponent<tk2dUIItem>());
		return setter;
	}
}
