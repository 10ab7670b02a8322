/*
 * Holds the fixed tutorial entries for the map screen and for gameplay, each tied to a level. Each
 * entry carries a localization key, cook type, horizontal position, flip flag and optional bubble
 * icons. Tutorial resolves its text through the localization manager on every read, and the
 * subclasses only mark an entry's kind or add a sword type or flag level. TutorialController fills
 * both lists once in its static constructor.
 */
using System.Collections.Generic;
using SmartLocalization;

public class Tutorial {

    /// <summary>
    /// The lookup runs on every read, so the text follows the current language, while the key
    /// itself stays private.
    /// </summary>
    public string Text { get { return LanguageManager.Instance.GetTextValue(text); } }
    private string text;
    public int Level { get; private set; }
    public ScriptCook.Type CookType { get; private set; }
    public bool Flip { get; private set; }
    public float PosX { get; private set; }
    /// <summary>
    /// Left null by the constructor without icons, so only entries built with an icon array have
    /// any.
    /// </summary>
    public ScriptCook.BubbleIcon[] icons { get; private set; }

    /// <summary>
    /// Defaults to the Tutorial cook type, x position 640 and no flip.
    /// </summary>
    public Tutorial(int level, string text, ScriptCook.Type cookType = ScriptCook.Type.Tutorial, float posX = 640f, bool flip = false) {
        icons = null;
        this.text = text;
        Level = level;
        CookType = cookType;
        PosX = posX;
        Flip = flip;
    }
    public Tutorial(int level, string text, ScriptCook.BubbleIcon[] Icons, ScriptCook.Type cookType = ScriptCook.Type.Tutorial, float posX = 640f, bool flip = false)
    {
        icons = Icons;
        this.text = text;
        Level = level;
        CookType = cookType;
        PosX = posX;
        Flip = flip;
    }
}
/// <summary>
/// Adds nothing to Tutorial. The subtype alone marks the entry's kind, with the default cook type,
/// position and flip, as do GateTutorial and FirstLevelTutorial.
/// </summary>
public class SocialTutorial : Tutorial {
    public SocialTutorial(int level, string text)
        : base(level, text, ScriptCook.Type.Tutorial, 640f, false) { }
}
public class SwordTutorial : Tutorial {
    /// <summary>
    /// The sword type and click flag are stored for whatever reads the map tutorial list.
    /// </summary>
    public SwordController.Type Type { get; private set; }
    public bool Xclick { get; private set; }

    public SwordTutorial(int level, string text, SwordController.Type Type, bool XClick)
        : base(level, text, ScriptCook.Type.Tutorial, 640f, false) {
        this.Type = Type;
        Xclick = XClick;
    }
}
public class GateTutorial : Tutorial {
    public GateTutorial(int level, string text)
        : base(level, text, ScriptCook.Type.Tutorial, 640f, false) { }
}
public class FirstLevelTutorial : Tutorial {
    public FirstLevelTutorial(int level, string text)
        : base(level, text, ScriptCook.Type.Tutorial, 640f, false) { }
}
public class FlagTutorial : Tutorial {
    public int flagOnLevel { get; private set; }
    /// <summary>
    /// Always shows a single pizza_flag icon. flagOnLevel is a separate level number stored beside
    /// the entry's own level, for example 4 for the level-3 map entry.
    /// </summary>
    public FlagTutorial(int level, string text, int flagOnLevel) : base(level, text, new[] { new ScriptCook.BubbleIcon("pizza_flag") }) {
        this.flagOnLevel = flagOnLevel;
    }
}
public class EnviromentTutorial : Tutorial {
    public EnviromentTutorial(int level, string text, ScriptCook.Type cookType = ScriptCook.Type.Tutorial, float posX = 640f, bool flip = false)
        : base(level, text, cookType, posX, flip) { }
}
public static class TutorialController {

    public static List<Tutorial> tutorialMap,
                                 tutorialGame;

    public static int[] rateDialogLevels = { 23, 49 };

    /// <summary>
    /// Runs once before TutorialController is first used. The lists are not sorted by level (the
    /// game list ends with level 8 after 13), and the same key is reused at levels 6, 12 and 13
    /// with different icons.
    /// </summary>
    static TutorialController() {
        tutorialMap = new List<Tutorial>();
        tutorialGame = new List<Tutorial>();

        tutorialGame.Add(new Tutorial(1, "TutorialGame.Welcome"));
        // Overrides the default position with -320 and uses the RukaHore cook type.
        tutorialGame.Add(new Tutorial(2, "TutorialGame.Count", ScriptCook.Type.RukaHore, -320, false));
        tutorialGame.Add(new Tutorial(3, "TutorialGame.Slice3Items", new[] { new ScriptCook.BubbleIcon("tutorial_combo") }));
        tutorialGame.Add(new Tutorial(4, "TutorialGame.SliceOrders"));
        tutorialGame.Add(new Tutorial(5, "TutorialGame.SliceOrders1", new[] { new ScriptCook.BubbleIcon("jahoda", 1.5f), new ScriptCook.BubbleIcon("red_wrong", 1f, 1) }));
        tutorialGame.Add(new Tutorial(6, "TutorialGame.SliceOrders2", new[] { new ScriptCook.BubbleIcon("jahoda", 1.5f), new ScriptCook.BubbleIcon("red_wrong", 1f, 1) }));
        tutorialGame.Add(new Tutorial(10, "TutorailGame.Xko"));
        tutorialGame.Add(new Tutorial(12, "TutorialGame.SliceOrders2", new[] { new ScriptCook.BubbleIcon("jahoda", 1.5f), new ScriptCook.BubbleIcon("red_wrong", 1f, 1) }, ScriptCook.Type.Tutorial, 640, false));
        tutorialGame.Add(new Tutorial(13, "TutorialGame.SliceOrders2", new[] { new ScriptCook.BubbleIcon("pomaranc", 1.5f), new ScriptCook.BubbleIcon("red_wrong", 1f, 1) }, ScriptCook.Type.Tutorial, 640, false));
        tutorialGame.Add(new Tutorial(8, "TutorialGame.DontSlice"));

        tutorialMap.Add(new FirstLevelTutorial(2, "TutorialMap.GoodMoves"));
        tutorialMap.Add(new FlagTutorial(3, "TutorialMap.Pizzeria", 4));
        tutorialMap.Add(new Tutorial(4, "TutorialMap.BakePizza"));
        tutorialMap.Add(new Tutorial(6, "TutorialMap.Exam"));
        tutorialMap.Add(new SwordTutorial(7, "Tutorial.Sword", SwordController.Type.Double, true));
        // This entry passes a null text key.
        tutorialMap.Add(new SwordTutorial(9, null, SwordController.Type.Freeze, false));
        // The first three environment entries set cook type and position by name. The last three
        // keep the Tutorial cook type at 640.
        tutorialMap.Add(new EnviromentTutorial(19, "Tutorial.Enviroment.USA", ScriptCook.Type.American, posX: 500f));
        tutorialMap.Add(new EnviromentTutorial(37, "Tutorial.Enviroment.Egypt", ScriptCook.Type.Egyptian, posX: 500f));
        tutorialMap.Add(new EnviromentTutorial(55, "Tutorial.Enviroment.Russia", ScriptCook.Type.Russian, posX: 400f));
        tutorialMap.Add(new EnviromentTutorial(73, "Tutorial.Enviroment.India"));
        tutorialMap.Add(new EnviromentTutorial(91, "Tutorial.Enviroment.Space"));
        tutorialMap.Add(new EnviromentTutorial(109, "Tutorial.Enviroment.Australia"));
    }
}
