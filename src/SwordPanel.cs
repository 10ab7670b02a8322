/*
 * Runs the sword upgrade panel, which slides between three placements with coroutine tweens and
 * tracks them in a State value that raises OnStatusChanged on every change. Show prepares the
 * content and slides the panel fully open, after which onSlideOn prompts for a choice. A tree icon
 * tap fills the bottom area through SetBottom, and an upgrade tap takes gold through PlayerData.
 * AnimUpgrade or AnimBuyFirstUpgrade then wait on PanelArea.AnimationEnded, apply the change
 * through SwordController and play the sword zoom. Static flags shared with other code decide
 * whether X closes the panel entirely or shrinks it to the small button state.
 */
using System;
using System.Collections;
using UnityEngine;

public class SwordPanel : MonoBehaviour
{
	/// <summary>
	/// Endpoint where the panel rests when hidden entirely; ShowSmallAnim and AnimSlideOnTotal
	/// start here, and HideSmallAnim and AnimTotalHide end here. These positions are Vector2, so
	/// assigning one to localPosition sets z to 0.
	/// </summary>
	[SerializeField] private Vector2 slideOnPosition;
	/// <summary>
	/// Fully open position, reached by both slide-on coroutines and left by both slide-off
	/// coroutines.
	/// </summary>
	[SerializeField] private Vector2 finalPosition;
	/// <summary>
	/// Position of the small, button-like state; AnimSlideOn starts from here and AnimSlideOff
	/// returns here.
	/// </summary>
	[SerializeField] private Vector2 smallPosition;
	/// <summary>
	/// Show displays this overlay outside "sceneGame", and Hide hides it there. Both sword zooms
	/// instantiate a copy of it, so it must carry a tk2dSprite and, for the tap-to-close zoom, a
	/// tk2dUIItem.
	/// </summary>
	[SerializeField] private ScriptDimm dimm; // затемняющий спрайт
	[SerializeField] private tk2dUIItem TopButton;
	/// <summary>
	/// Show always deactivates index 6, so the array needs at least seven entries. Most loops here
	/// skip inactive icons, but GetFeaturePosition and AnimNewFeatureUnlocked scan all of them.
	/// </summary>
	[SerializeField] private FeatureSetter[] TreeIcons;
	[SerializeField] private SmartLocalization.Editor.LocalizedTextMesh TxtSwordName;
	[SerializeField] private SmartLocalization.Editor.LocalizedTextMesh TxtSwordDesc;
	[SerializeField] private SmartLocalization.Editor.LocalizedTextMesh TxtUpgradePrice;
	[SerializeField] private SmartLocalization.Editor.LocalizedTextMesh TxtSelectItem;
	[SerializeField] private SmartLocalization.Editor.LocalizedTextMesh TxtUpgradePrevious;
	[SerializeField] private GameObject btnUpgrade;
	[SerializeField] private tk2dSprite imageSelectedItem;
	[SerializeField] private PanelArea PanelGoldLives;
	[SerializeField] private BuyDialog DialogBuy;
	[SerializeField] private tk2dSprite NotificationIcon;
	[SerializeField] private tk2dSprite ButtonScroll;
	[SerializeField] private tk2dSprite ButtonScrollGlow;
	[SerializeField] private GameObject BaseBackground;
	[SerializeField] private GameObject WholeContent;
	[SerializeField] private GameObject btnX;
	[SerializeField] private SwordIconSetter SwordIcon;
	/// <summary>
	/// Active during upgrades and sword zoom animations; while it is active, Update ignores Escape.
	/// </summary>
	[SerializeField] private GameObject InputBlocker;
	[SerializeField] private float dimmZPosOnUpgrade; // позиция по Z на которую будет перемещена dimm при улучшении до макс уровня
	[SerializeField] private GameObject arrowIconLives; //Стрелка вверх, которая указывает на жизни

	/// <summary>
	/// Captured in Awake before anything moves the panel; only its z is read, by ShowSmallAnim.
	/// </summary>
	private Vector3 startPosition; // начальная позиция панели, нужна для того чтобы вывести панель за края экрана снизу

	public delegate void OnStatusChangedEventHandler(SwordPanel sender);
	/// <summary>
	/// Raised only by the CurrentState setter, and only when the value really changes.
	/// </summary>
	public event OnStatusChangedEventHandler OnStatusChanged;
	public delegate void OnTreeItemClickHandler(FeatureSetter clickedItem);
	/// <summary>
	/// Raised from OnTreeItemClick for a newly selected icon, before the previous selection is
	/// cleared.
	/// </summary>
	public event OnTreeItemClickHandler OnItemClicked;

	public delegate void OnUpgradeClickHandler();
	/// <summary>
	/// Raised last in both upgrade coroutines, after the InputBlocker is turned off again.
	/// </summary>
	public event OnUpgradeClickHandler OnUpgradeClicked;

	public delegate void OnBeforeUpgradeClickHandler();
	/// <summary>
	/// Raised at the start of both upgrade coroutines, which is after the gold has already been
	/// removed.
	/// </summary>
	public event OnBeforeUpgradeClickHandler OnBeforeUpgradeClicked;

	public delegate void OnXClickHandler();
	/// <summary>
	/// Raised only on the X branch that hides the panel to small, even if Hide then ignores the
	/// call.
	/// </summary>
	public event OnXClickHandler OnXClicked;

	/// <summary>
	/// Null until an icon is tapped, and reset to null by onSlideOn. OnTreeItemClick compares
	/// against it to ignore repeated taps on the same icon.
	/// </summary>
	private FeatureSetter SelectedTreeItem;
	/// <summary>
	/// Set by each Show. A feature of type Start or Double gets no unlock animation here or in
	/// onSlideOn.
	/// </summary>
	private SwordFeature newUnlockedFeature;
	public static bool isOpenedFromMap = false; // открыт ли тренажер с главного экрана (при открытии тренажера заново, небоходимо все сбросить)
	public static bool panelButtonClick; // флаг при клике на кнопку скрывания, чтоб та-же кнопка теперь показывала, надо так исторически сложилось :)
	public static bool newFeatureDialog = false; // показать информацию о новом уровне в Дополнительной Вкладке

	public static bool isActive;
	/// <summary>
	/// Set true when OnPanelButtonClick closes the open panel; cleared when either slide-on
	/// finishes.
	/// </summary>
	public static bool ShouldShow { get; private set; }
	/// <summary>
	/// Usual flow: Off, SlidingOn, On, SlidingOff, then SmallOn or Off. ShowSmall goes from
	/// SlidingOn to SmallOn, and BigToSmall is held only for a moment inside AnimSlideOff.
	/// </summary>
	public enum State { Off, SlidingOn, On, SlidingOff, SmallOn, BigToSmall }
	private State currentState;
	private bool isFromMap;
	/// <summary>
	/// Seconds that Show asks the slide-on coroutines to wait before moving.
	/// </summary>
	private float openDelay;




	/// <summary>
	/// Awake writes the backing field directly, so the first Off raises no event.
	/// </summary>
	public State CurrentState
	{
		get { return currentState; }
		private set
		{
			if (currentState != value)
			{
				currentState = value;

				if (this.OnStatusChanged != null)
					OnStatusChanged(this);
			}
		}
	}

	/// <summary>
	/// Subscribes once for the lifetime of the component, so OnPanelButtonClick runs for every
	/// PanelGoldLives button tap.
	/// </summary>
	void Awake()
	{
		currentState = State.Off;
		this.startPosition = this.transform.localPosition;
		PanelGoldLives.OnButtonClick += new PanelArea.OnEventButtonClickHandler(this.OnPanelButtonClick);
	}

	void OnEnable()
	{
		isActive = true;
	}

	void OnDisable()
	{
		isActive = false;
	}



	// показать Тренажер
	public void Show(bool total = false, bool newFeatureDialog = false, SwordFeature unlockedFeature = null, bool isFromMap = false, float delay = 0f)
	{
		// Deactivating the icon before InitTreeIcons keeps it out of init, selection lifting and
		// upgrade refresh, all of which skip inactive icons.
		this.TreeIcons[6].gameObject.SetActive(false);	// скрыть кнопку пятой ветки
		arrowIconLives.SetActive(false);				// скрыть стрелку

		// The static copy is what OnTopClickedClose and OnCloseAfterNewFeatureDialog read to
		// choose a full hide over shrinking to small.
		isOpenedFromMap = isFromMap;
		openDelay = delay;

		// Init runs only the first time here, whereas ShowSmall calls Init on every call.
		if (!SwordIcon.IsInited)
		{
			SwordIcon.Init();
		}
		this.SwordIcon.DisableShine();
		this.SwordIcon.DisableBubbles();

		this.BaseBackground.SetActive(true);
		this.WholeContent.SetActive(true);

		SwordPanel.panelButtonClick = false; // необходимо для правлиьной работы кнопки
		SwordPanel.newFeatureDialog = newFeatureDialog; // нужно для обработки нажатия кнопки
		this.NotificationIcon.gameObject.SetActive(false);
		this.newUnlockedFeature = unlockedFeature;

		// Zero scale lets AnimScale grow each piece later. The upgrade glow stays off until the
		// button's own scale-in ends.
		this.TxtSwordDesc.transform.localScale = Vector3.zero;
		this.TxtSwordName.transform.localScale = Vector3.zero;
		this.btnUpgrade.transform.localScale = Vector3.zero;
		this.btnUpgrade.GetComponent<GlowScript>().enabled = false;
		this.imageSelectedItem.transform.localScale = Vector3.zero;
		this.TxtSelectItem.transform.localScale = Vector3.zero;
		this.TxtUpgradePrevious.transform.localScale = Vector3.zero;


		// Unity cannot start coroutines on an inactive object, so the total path activates it
		// first. The other path relies on the panel already being active, as ShowSmall leaves it.
		// The total slide starts at slideOnPosition; the other one starts at smallPosition.
		if (!total)
		{
			StartCoroutine(AnimSlideOn());
		}
		else
		{
			gameObject.SetActive(true);
			PanelGoldLives.SlideUp();
			StartCoroutine(AnimSlideOnTotal());
		}

		// Runs in the same frame as Show, well before the delayed slide-on coroutine calls
		// onSlideOn.
		InitTreeIcons();

		if (dimm != null && LoadingScript.LevelName != "sceneGame")
			dimm.Show(0.5f);


		// The top button calls by method name via SendMessage, so renaming OnSwordClicked would
		// break the tap. Every Show overwrites any handler set earlier.
		SetTopButtonClickHandler(base.gameObject, "OnSwordClicked");
	}


	// при нажатии кнопки ESC во время анимации меча скрывать анимацию меча
	void Update()
	{
		// Escape closes the sword zoom only once its opening animation has finished and dropped
		// the InputBlocker.
		if (Input.GetKeyDown(KeyCode.Escape) && !this.InputBlocker.gameObject.activeSelf && this.isScaleSwordAnimation)
		{
			OnSwordClickedHide();
		}
	}


	public void Hide()
	{
		// While the sword zoom is open, Hide does nothing; the zoom has to be closed first. A panel
		// already sliding off or small is not hidden again.
		if (!isScaleSwordAnimation && (currentState == State.On || currentState == State.SlidingOn)) // во время анимации тренажера нельзя скрывать тренажер
		{
			if (dimm != null && LoadingScript.LevelName != "sceneGame")
				dimm.Hide();

			// AnimSlideOff waits for State.On, so a Hide during SlidingOn runs as soon as the
			// slide-on ends.
			StartCoroutine(AnimSlideOff());
		}
	}


	// панель = кнопка
	public void ShowSmall()
	{
		// Hiding the content and background leaves only the small icon part of the panel visible.
		this.gameObject.SetActive(true);
		this.WholeContent.SetActive(false);
		this.BaseBackground.SetActive(false);
		InitNotificationIcon();
		this.SwordIcon.Init();
		this.SwordIcon.EnableShine();
		this.HideBottom();
		StartCoroutine(ShowSmallAnim());
	}
	/// <summary>
	/// No state check: it can run from any state, ends with the object inactive and in State.Off,
	/// and never passes through SlidingOff.
	/// </summary>
	public void HideSmall()
	{
		StartCoroutine(HideSmallAnim());
	}


	// Выделить фьючу
	public void ShowSelector()
	{
		// With nothing selected, it falls back to onSlideOn, which hides the details and scales
		// the prompt in again.
		if (SelectedTreeItem != null)
			SelectedTreeItem.ShowSelector();
		else
			this.onSlideOn();
	}


	// get позиция кнопки домой относительно нулевых координат root
	public Vector3 GetTopButtonPosition()
	{
		// World position of the top button, raised by 45 units on y.
		return new Vector3(this.TopButton.transform.position.x, this.TopButton.transform.position.y + 45f, this.TopButton.transform.position.z);
	}

	// get позиция кнопки upgrade относительно нулевых координат root
	public Vector3 GetUpgradeBtnPosition()
	{
		// World position of the upgrade button, raised by 20 units on y.
		return new Vector3(this.btnUpgrade.transform.position.x, this.btnUpgrade.transform.position.y + 20f, this.btnUpgrade.transform.position.z);
	}

	// get позиция кнопки x относительно нулевых координат root
	public Vector3 GetXBtnPosition()
	{
		return new Vector3(this.btnX.transform.position.x, this.btnX.transform.position.y, this.btnX.transform.position.z);
	}

	// вывести наверх панель обучения (может быть только панель обучения, панель меч находится в max)
	public void BringToTopZ()
	{
		// Only the local z changes. A later slide tween resets z to 0, because the target
		// positions are Vector2.
		this.transform.localPosition = new Vector3(this.transform.localPosition.x, this.transform.localPosition.y, -61f);
	}
	public void BackToDefaultZ()
	{
		this.transform.localPosition = new Vector3(this.transform.localPosition.x, this.transform.localPosition.y, 0f);
	}

	// кнопку upgrade
	public void UpgradeBtnToTopZ()
	{
		// Only z changes; SetBottom and AnimScale touch scale and activity, not position.
		this.btnUpgrade.transform.localPosition = new Vector3(this.btnUpgrade.transform.localPosition.x, this.btnUpgrade.transform.localPosition.y, -61f);
	}
	public void UpgradeBtnBackToDefaultZ()
	{
		this.btnUpgrade.transform.localPosition = new Vector3(this.btnUpgrade.transform.localPosition.x, this.btnUpgrade.transform.localPosition.y, 0f);
	}


	// вывести крестик наверх двигать нельзя иначе будет нарушен function "OnTopClickedClose()"
	public void BringXToTop()
	{
		this.btnX.transform.localPosition = new Vector3(this.btnX.transform.localPosition.x, this.btnX.transform.localPosition.y, -61f);
	}
	public void BringXBack()
	{
		// Restores z to -1, not to 0 as the other restore methods do.
		this.btnX.transform.localPosition = new Vector3(this.btnX.transform.localPosition.x, this.btnX.transform.localPosition.y, -1f);
	}


	// вывести item наверх (points, defence, damage, skill in sword panel)
	public void BringFeatureToTop(SwordController.Type type)
	{
		// Only the first active icon whose feature matches the type is moved, to local z -60.
		for (int i = 0; i < this.TreeIcons.Length; i++)
		{
			if (this.TreeIcons[i].gameObject.activeSelf && this.TreeIcons[i].GetFeature().Type == type)
			{
				this.TreeIcons[i].transform.localPosition = new Vector3(this.TreeIcons[i].transform.localPosition.x, this.TreeIcons[i].transform.localPosition.y, -60f);
				break;
			}
		}
	}
	public void BringFeatureBack(SwordController.Type type)
	{
		for (int i = 0; i < this.TreeIcons.Length; i++)
		{
			if (this.TreeIcons[i].gameObject.activeSelf && this.TreeIcons[i].GetFeature().Type == type)
			{
				this.TreeIcons[i].transform.localPosition = new Vector3(this.TreeIcons[i].transform.localPosition.x, this.TreeIcons[i].transform.localPosition.y, 0f);
				break;
			}
		}
	}


	// get позиции item
	public Vector3 GetFeaturePosition(SwordController.Type type)
	{
		// Inactive icons are included here, unlike in the Bring methods. When nothing matches, it
		// returns Vector3.zero, which looks the same as a real position at the origin.
		for (int i = 0; i < this.TreeIcons.Length; i++)
		{
			if (this.TreeIcons[i].GetFeature().Type == type)
			{
				return this.TreeIcons[i].transform.position;
			}
		}

		return Vector3.zero;
	}


	//initialize
	public void SetTopButtonClickHandler(GameObject obj, string methodName)
	{
		Debug.Log(obj.name + " : " + methodName);
		// tk2dUIItem calls the named method on this target through SendMessage when clicked.
		this.TopButton.sendMessageTarget = obj;
		this.TopButton.SendMessageOnClickMethodName = methodName;
	}


	// init Control
	private void InitTreeIcons()
	{
		for (int i = 0; i < this.TreeIcons.Length; i++)
		{
			if (this.TreeIcons[i].gameObject.activeSelf) // fix 5 item
			{
				// Init runs again on every Show, so icons reflect the current feature levels each
				// time the panel opens.
				this.TreeIcons[i].Init();
				this.TreeIcons[i].HideSelector(false);

				// The same Start and Double exclusion appears in onSlideOn, so only icons prepared
				// here get AnimNewFeatureUnlocked.
				if (this.newUnlockedFeature != null &&
					(this.newUnlockedFeature == this.TreeIcons[i].GetFeature()) &&
					(this.newUnlockedFeature.Type != SwordController.Type.Start) &&
					(this.newUnlockedFeature.Type != SwordController.Type.Double))
				{
					this.TreeIcons[i].beforeUnlockAnimation();
				}
			}
		}
	}
	private void InitNotificationIcon()
	{
		// The PlayerPrefs int equal to 1 turns on the notification loop; ShowScrollButton reads
		// the same key to decide whether to blink.
		if (PlayerPrefs.GetInt("not_swordIconMap", 0) == 1)
		{
			this.NotificationIcon.gameObject.SetActive(true);
			StartCoroutine(AnimNotification());
		}
		else
		{
			this.NotificationIcon.gameObject.SetActive(false);
		}
	}

	// click X
	public void OnTopClickedClose()
	{
		// After a new-feature dialog or an opening from the map, X closes the panel completely;
		// otherwise it raises OnXClicked and shrinks to small.
		if (SwordPanel.newFeatureDialog || isOpenedFromMap)
		{
			this.OnCloseAfterNewFeatureDialog();
		}
		else
		{
			if (this.OnXClicked != null)
				this.OnXClicked.Invoke();

			Hide();
		}
	}

	// после открытия панели выводит на экран текст выбора фьючи
	private void onSlideOn()
	{
		SelectedTreeItem = null;
		HideBottom();

		this.TxtSelectItem.gameObject.SetActive(true);
		this.TxtSelectItem.transform.localScale = Vector3.zero;

		// The comparison is strict: with UnlockLevel 5, level 6 shows "Sword.Select.Ability" and
		// level 5 shows "Sword.Unlock.Ability".
		if (PlayerData.CurrentLevel > SwordController.GetFeatureList()[1].UnlockLevel) // блок фьючи (Выберите / разблокируйте)
		{
			TxtSelectItem.LocalizedKey = "Sword.Select.Ability";
		}
		else
		{
			TxtSelectItem.LocalizedKey = "Sword.Unlock.Ability";
		}


		// A newly unlocked feature plays its icon animation before the prompt appears; Start,
		// Double or no feature shows the prompt straight away.
		if (this.newUnlockedFeature != null)
		{
			if ((this.newUnlockedFeature.Type != SwordController.Type.Start) &&
				(this.newUnlockedFeature.Type != SwordController.Type.Double))
			{
				StartCoroutine(AnimNewFeatureUnlocked());
			}
			else
			{
				StartCoroutine(AnimScale(TxtSelectItem.gameObject));
			}
		}
		else
		{
			StartCoroutine(AnimScale(TxtSelectItem.gameObject));
		}
	}
	private IEnumerator AnimNewFeatureUnlocked()
	{
		for (int i = 0; i < this.TreeIcons.Length; i++)
		{
			// Each matching icon waits 0.35 s and then runs its unlock animation to the end. If no
			// icon matches, the prompt scales in at once.
			if (this.newUnlockedFeature == this.TreeIcons[i].GetFeature())
			{
				yield return new WaitForSeconds(0.35f);
				yield return StartCoroutine(TreeIcons[i].StartNewUnlockedAnim());
			}
		}

		yield return StartCoroutine(AnimScale(TxtSelectItem.gameObject));
	}

	// при нажатии по фьюче выводит на экран информацию о фьюче и позволяет сделать ее upgrade
	private void SetBottom(string SwordName, string SwordDesc, int price)
	{
		// SelectedTreeItem is dereferenced below, so callers must set it first.
		this.TxtUpgradePrevious.gameObject.SetActive(false);
		this.TxtSelectItem.gameObject.SetActive(false);

		this.TxtSwordDesc.gameObject.SetActive(true);
		this.TxtSwordDesc.gameObject.SetActive(true);
		this.btnUpgrade.gameObject.SetActive(true);
		this.btnUpgrade.GetComponent<GlowScript>().enabled = false;
		this.imageSelectedItem.gameObject.SetActive(true);

		this.TxtSwordDesc.transform.localScale = Vector3.zero;
		this.TxtSwordName.transform.localScale = Vector3.zero;
		this.btnUpgrade.transform.localScale = Vector3.zero;
		this.imageSelectedItem.transform.localScale = Vector3.zero;

		imageSelectedItem.SetSprite(SelectedTreeItem.getIconName());
		TxtSwordName.ChangeText(SwordName);
		TxtSwordDesc.ChangeText(SwordDesc);
		TxtUpgradePrice.ChangeText(price.ToString());

		// Staggered scale-ins: image at 0 s, name at 0.1 s, description at 0.2 s, button at 0.35
		// s.
		AnimScaleOnShow();
	}

	private void HideBottom()
	{
		// Leaves TxtSelectItem and TxtUpgradePrevious as they are; onSlideOn and SetBottom handle
		// those.
		this.imageSelectedItem.gameObject.SetActive(false);
		this.TxtSwordDesc.gameObject.SetActive(false);
		this.TxtSwordDesc.gameObject.SetActive(false);
		this.btnUpgrade.gameObject.SetActive(false);
	}

	private void AnimScaleOnShow()
	{
		StartCoroutine(AnimScale(imageSelectedItem.gameObject));
		StartCoroutine(AnimScale(TxtSwordName.gameObject, 0.1f));
		StartCoroutine(AnimScale(TxtSwordDesc.gameObject, 0.2f));
		StartCoroutine(AnimScale(btnUpgrade.gameObject, 0.35f));
	}

	// нажата кнопка X когда отображается информация о новом открытом уровне в арбалете
	public void OnCloseAfterNewFeatureDialog()
	{
		// Acts only in State.On, and repeats the flag check, so direct callers get the same gate
		// as the X button.
		if (this.currentState == State.On)
		{
			if (SwordPanel.newFeatureDialog || isOpenedFromMap)
			{
				SwordPanel.panelButtonClick = false;
				dimm.Hide();
				// AnimTotalHide ends with the panel inactive and in State.Off, so a later Show
				// must use its total path to reactivate it.
				StartCoroutine(AnimTotalHide());
				PanelGoldLives.SlideDown();
			}
		}
	}

	// нажатие по кнопке с арбалетом SmallOn or On
	private void OnPanelButtonClick()
	{
		// Taps during any sliding state do nothing. SmallOn hides entirely, while On marks
		// ShouldShow and panelButtonClick before the full hide.
		if (this.currentState == State.SmallOn)
		{
			PanelGoldLives.SlideDown();
			HideSmall();
		}
		else if (currentState == State.On)
		{
			ShouldShow = true;
			panelButtonClick = true; // необходимо для правильной работы Button
			StartCoroutine(AnimTotalHide());
			PanelGoldLives.SlideDown();
		}
	}



	// обработка events SwordTrainer

	// нажатие на одну из фьюч в панели
	private void OnTreeItemClick(tk2dUIItem clickedUIItem)
	{
		// The tapped UI item is a child of its icon, so the FeatureSetter is read from the parent.
		FeatureSetter feature = clickedUIItem.transform.parent.GetComponent<FeatureSetter>();

		// проверить отображала ли уже информация по данной ветке на панели и не делать это снова
		if (this.SelectedTreeItem != null && feature.Equals(this.SelectedTreeItem))
		{
			return;
		}

		// Stops every coroutine on this component, so scale-ins from the previous selection stop
		// before SetBottom resets them. A running slide would stop too; during upgrades the
		// InputBlocker prevents reaching here.
		StopAllCoroutines();

		if (this.OnItemClicked != null) // если нажата фьюча
		{
			this.OnItemClicked(feature);
		}


		if (this.SelectedTreeItem != null) // скрываем предыдущие выделения элемента
		{
			this.SelectedTreeItem.HideSelector(true);
		}

		this.SelectedTreeItem = feature;
		this.SelectedTreeItem.ShowSelector(); // выделяем меч в ветке

		this.SetBottom(feature.GetFeature().Name, feature.GetFeature().Description, feature.GetNextUpgradePrice());

		// Max level only hides the button.
		if (feature.IsMaxLevel())
		{
			this.btnUpgrade.gameObject.SetActive(false);
		}

		
		// Checked after max level, so an unmet dependency also shows the previous-upgrade text at
		// a 0.3 s delay.
		if (!feature.IsDependencyCompleted()) // приоритет выше чем у IsMaxLevel
		{
			this.btnUpgrade.gameObject.SetActive(false);

			this.TxtUpgradePrevious.gameObject.SetActive(true);
			this.TxtUpgradePrevious.transform.localScale = Vector3.zero;
			StartCoroutine(AnimScale(TxtUpgradePrevious.gameObject, 0.3f));
		}
	}

	// нажатие на кнопку upgrade
	private void OnUpgradeClick()
	{
		// если оружие уже есть, тогда просто upgrade его
		if (SwordController.GetSword().HasFeature(SelectedTreeItem.GetFeature().Type))
		{
			// если у игрока хватает денег, тогда можно купить улучшение (функция AddFeature поставит уровень +1)
			if ((PlayerData.GetGold() - SelectedTreeItem.GetNextUpgradePrice()) >= 0)
			{
				// analytics
				Analytics.LogBladePurchased(SelectedTreeItem.GetFeature().Type, (SelectedTreeItem.GetFeature().CurrentLevel + 1), SelectedTreeItem.GetNextUpgradePrice());

				// get
				PlayerData.RemoveMoney(SelectedTreeItem.GetNextUpgradePrice(), btnUpgrade.transform.position);

				// Gold is removed before the coroutine runs, and the level change happens inside
				// it. With gold 100 and price 100 the check passes; with 99 nothing happens.
				StartCoroutine(AnimUpgrade());
			}
		}
		// если нет - ставим его на 1 уровень (уровень старта)
		else
		{
			// Same gold rule for a feature the sword lacks; analytics logs level 1.
			if ((PlayerData.GetGold() - SelectedTreeItem.GetNextUpgradePrice()) >= 0)
			{
				// analytics
				Analytics.LogBladePurchased(SelectedTreeItem.GetFeature().Type, 1, SelectedTreeItem.GetNextUpgradePrice());

				// get
				PlayerData.RemoveMoney(SelectedTreeItem.GetNextUpgradePrice(), btnUpgrade.transform.position);

				// AddFeature, inside the coroutine, gives the sword the feature for the first
				// time.
				StartCoroutine(AnimBuyFirstUpgrade());
			}
		}
	}



	// анимации

	private IEnumerator ShowSmallAnim()
	{
		CurrentState = State.SlidingOn;

		// Keeps the initial z during the tween; the final snap to smallPosition sets z to 0.
		Vector3 slideOnPosition = new Vector3(this.slideOnPosition.x, this.slideOnPosition.y, this.startPosition.z);

		float startTime = Time.realtimeSinceStartup;
		float t = 0f;

		while (t < 1f)
		{
			this.transform.localPosition = myTween.easeOutBack(slideOnPosition, this.smallPosition, t);
			yield return null;
			// Real time at a speed of 3.2, so the slide lasts about 0.31 s regardless of
			// Time.timeScale.
			t = 3.2f * (Time.realtimeSinceStartup - startTime);
		}

		this.transform.localPosition = this.smallPosition;
		CurrentState = State.SmallOn;

		// The scroll button appears only after the feature at index 1 is unlocked, by the same
		// strict level test as onSlideOn.
		if (PlayerData.CurrentLevel > SwordController.GetFeatureList()[1].UnlockLevel)
			StartCoroutine(ShowScrollButton());
	}

	private IEnumerator HideSmallAnim()
	{
		StartCoroutine(HideScrollButton());

		float startTime = Time.realtimeSinceStartup;
		float t = 0f;

		while (t < 1f)
		{
			this.transform.localPosition = myTween.easeOutBack(this.smallPosition, this.slideOnPosition, t);
			yield return null;
			// A speed of 4.4 gives about 0.23 s; the scroll button hides in parallel.
			t = 4.4f * (Time.realtimeSinceStartup - startTime);
		}

		this.transform.localPosition = this.slideOnPosition;

		gameObject.SetActive(false);

		CurrentState = State.Off;
	}

	private IEnumerator AnimSlideOn()
	{
		// openDelay passes in scaled game time, while the slide itself is timed in real time.
		yield return new WaitForSeconds(this.openDelay);
		CurrentState = State.SlidingOn;
		StartCoroutine(HideScrollButton());

		float startTime = Time.realtimeSinceStartup;
		float t = 0f;

		while (t < 1f)
		{
			this.transform.localPosition = myTween.easeOutBack(this.smallPosition, this.finalPosition, t);
			yield return null;
			t = 3.2f * (Time.realtimeSinceStartup - startTime);
		}

		this.transform.localPosition = this.finalPosition;

		SwordPanel.ShouldShow = false;

		// On must be set before onSlideOn, because Hide and the slide-off coroutines wait for it.
		CurrentState = State.On;

		onSlideOn();

		SwordIcon.EnableBubbles();
	}

	private IEnumerator AnimSlideOnTotal()
	{
		yield return new WaitForSeconds(this.openDelay);
		CurrentState = State.SlidingOn;
		StartCoroutine(HideScrollButton());

		float startTime = Time.realtimeSinceStartup;
		float t = 0f;

		while (t < 1f)
		{
			// The total slide starts at slideOnPosition rather than smallPosition.
			this.transform.localPosition = myTween.easeOutBack(this.slideOnPosition, this.finalPosition, t);
			yield return null;
			t = 3.2f * (Time.realtimeSinceStartup - startTime);
		}

		this.transform.localPosition = this.finalPosition;

		SwordPanel.ShouldShow = false;

		CurrentState = State.On;
		SwordIcon.EnableBubbles();

		onSlideOn();
	}

	private IEnumerator AnimSlideOff()
	{
		// Waiting for On lets a Hide issued during slide-on queue here instead of being lost.
		while (this.CurrentState != State.On)
		{
			yield return null;
		}

		if (SelectedTreeItem != null)
			SelectedTreeItem.HideSelector(false);

		CurrentState = State.SlidingOff;

		float startTime = Time.realtimeSinceStartup;
		float t = 0f;

		while (t < 1f)
		{
			this.transform.localPosition = myTween.easeInBack(this.finalPosition, this.smallPosition, t);
			yield return null;
			// A speed of 4.4 gives about 0.23 s, with easeInBack pulling back before moving.
			t = 4.4f * (Time.realtimeSinceStartup - startTime);
		}

		this.transform.localPosition = this.smallPosition;

		// Both assignments raise OnStatusChanged in the same frame, so listeners see a BigToSmall
		// event right before SmallOn.
		CurrentState = State.BigToSmall;
		CurrentState = State.SmallOn;
	}

	private IEnumerator AnimTotalHide() // при убирании большой панели с экрана
	{
		while (this.CurrentState != State.On)
		{
			yield return null;
		}

		if (SelectedTreeItem != null)
			SelectedTreeItem.HideSelector(false);

		CurrentState = State.SlidingOff;

		float startTime = Time.realtimeSinceStartup;
		float t = 0f;

		while (t < 1f)
		{
			this.transform.localPosition = myTween.easeInBack(this.finalPosition, this.slideOnPosition, t);
			yield return null;
			// A speed of 8.8 gives about 0.11 s, twice as fast as shrinking to small.
			t = 8.8f * (Time.realtimeSinceStartup - startTime);
		}

		this.transform.localPosition = this.slideOnPosition;

		gameObject.SetActive(false);

		CurrentState = State.Off;
	}

	private IEnumerator AnimScale(GameObject obj, float delay = 0f)
	{
		float currDelay = 0f;
		// The delay counts scaled frame time, unlike the panel slides.
		while (currDelay < delay)
		{
			currDelay += Time.deltaTime;
			yield return null;
		}

		float t = 0f;
		while (t < 1f)
		{
			obj.transform.localScale = myTween.easeOutBack(Vector3.zero, Vector3.one, t);
			yield return null;
			// A speed of 2.5 gives about 0.4 s of growth.
			t += 2.5f * Time.deltaTime;
		}
		obj.transform.localScale = Vector3.one;

		if (obj.Equals(this.btnUpgrade))	// активация кнопки после анимации (чтоб нельзя сразу нажимать была пауза)
		{
			this.btnUpgrade.GetComponent<GlowScript>().enabled = true;
		}
	}


	// улучшение меча с предыдущего (!) уровня
	private IEnumerator AnimUpgrade()
	{
		// Raised after the gold was taken in OnUpgradeClick.
		if (this.OnBeforeUpgradeClicked != null)
			this.OnBeforeUpgradeClicked.Invoke();


		// Blocks taps from the payment on, so a second upgrade tap or another feature tap cannot
		// pay again or stop this coroutine.
		this.InputBlocker.SetActive(true);

		// если PanelArea currency animation is currently running, wait
		PanelArea.AnimationEnded = false;
		// The flag is cleared and the coroutine waits until some other code sets it true, so the
		// level change follows PanelArea's signal.
		while (!PanelArea.AnimationEnded)
		{
			yield return null;
		}

		// save & add
		SwordController.GetSword().UpgradeFeature(SelectedTreeItem.GetFeature().Type, true);
		// Active icons are re-initialized so they show the new level before the star effect runs.
		for (int i = 0; i < this.TreeIcons.Length; i++) // init control
		{
			if (this.TreeIcons[i].gameObject.activeSelf)
				this.TreeIcons[i].Init();
		}


		// The star count is the level the sword reports after the upgrade.
		yield return StartCoroutine(SelectedTreeItem.StartStarParticle(SwordController.GetSword().GetFeature(SelectedTreeItem.GetFeature().Type).CurrentLevel)); // старт анимации lights
		yield return StartCoroutine(AnimSwordOnUpgrade());


		// after animations
		SetBottom(SelectedTreeItem.GetFeature().Name, SelectedTreeItem.GetFeature().Description, SelectedTreeItem.GetNextUpgradePrice());

		// After the final level, the refreshed details keep the upgrade button hidden.
		if (SelectedTreeItem.IsMaxLevel())
		{
			this.btnUpgrade.gameObject.SetActive(false);
		}

		this.InputBlocker.SetActive(false);

		if (this.OnUpgradeClicked != null)
			this.OnUpgradeClicked.Invoke();
	}

	// покупка нового меча
	private IEnumerator AnimBuyFirstUpgrade()
	{
		if (this.OnBeforeUpgradeClicked != null)
			this.OnBeforeUpgradeClicked.Invoke();


		// Blocks taps from the payment on, so a second upgrade tap or another feature tap cannot
		// pay again or stop this coroutine.
		this.InputBlocker.SetActive(true);

		// если PanelArea currency animation is currently running, wait
		PanelArea.AnimationEnded = false;
		while (!PanelArea.AnimationEnded)
		{
			yield return null;
		}

		// save & add 
		SwordController.GetSword().AddFeature(SelectedTreeItem.GetFeature(), true);
		for (int i = 0; i < this.TreeIcons.Length; i++) // init control
		{
			if (this.TreeIcons[i].gameObject.activeSelf)
				this.TreeIcons[i].Init();
		}


		// A first purchase always plays the star effect for level 1.
		yield return StartCoroutine(SelectedTreeItem.StartStarParticle(1)); // старт анимации lights
		yield return StartCoroutine(this.AnimSwordOnUpgrade());


		// after animations
		SetBottom(SelectedTreeItem.GetFeature().Name, SelectedTreeItem.GetFeature().Description, SelectedTreeItem.GetNextUpgradePrice());

		this.InputBlocker.SetActive(false);

		if (this.OnUpgradeClicked != null)
			this.OnUpgradeClicked.Invoke();
	}


	private IEnumerator AnimSwordOnUpgrade()
	{
		// Music drops to 0.2 for the whole sequence and returns to 1 at its end.
		ScriptAudio.ChangeMusicVolume(0.2f);

		// position
		Vector3 startPos = SwordIcon.transform.localPosition; // sword local position
		// Zoomed placement: 260 units lower and 20 nearer on local z, at 1.5 times the scale.
		Vector3 endPos = new Vector3(SwordIcon.transform.localPosition.x, SwordIcon.transform.localPosition.y - 260f, SwordIcon.transform.localPosition.z - 20f);

		// scale
		Vector3 startScale = Vector3.one;
		Vector3 endScale = new Vector3(1.5f, 1.5f, 1.5f);

		// dimm
		Vector3 dimmEnd = new Vector3(this.dimm.transform.localPosition.x, this.dimm.transform.localPosition.y, this.dimmZPosOnUpgrade);
		// A separate copy of the overlay fades from alpha 0 to 0.8 behind the sword; it is
		// destroyed afterwards, leaving the panel's own dimm untouched.
		GameObject dimmSpriteObj = Instantiate(dimm.gameObject, dimmEnd, Quaternion.identity) as GameObject;
		dimmSpriteObj.SetActive(true);
		tk2dSprite dimmSprite = dimmSpriteObj.GetComponent <tk2dSprite>();
		Color dimmStartColor = new Color(dimmSprite.color.r, dimmSprite.color.g, dimmSprite.color.b, 0); // color start
		Color dimmEndColor = new Color(dimmStartColor.r, dimmStartColor.g, dimmStartColor.b, 0.8f); // color end
		dimmSprite.color = dimmStartColor;


		// анимация
		yield return new WaitForSeconds(0.8f);
		// Timeline: 0.8 s pause, about 0.5 s zoom in, 0.8 s, SwordIcon.Upgrade, 2.5 s hold, about
		// 0.5 s zoom out, so roughly 5.1 s in total.
		yield return StartCoroutine(this.AnimSwordMove(true, dimmSprite, dimmStartColor, dimmEndColor, startPos, endPos, startScale, endScale));
		yield return new WaitForSeconds(0.8f);
		SwordIcon.Upgrade(SelectedTreeItem.GetFeature().Type);
		yield return new WaitForSeconds(2.5f);
		yield return StartCoroutine(this.AnimSwordMove(false, dimmSprite, dimmEndColor, dimmStartColor, endPos, startPos, endScale, startScale));
		// конец анимации

		Destroy(dimmSpriteObj);
		SelectedTreeItem.ShowSelector();

		ScriptAudio.ChangeMusicVolume(1f);
	}




	// analog function Upgrade() (без всего остального)..
	public bool isScaleSwordAnimation; // проверка видимо сработанной анимации
	/// <summary>
	/// Stored with the fields below so ScaleSwordDown can reverse exactly what ScaleSwordUp did.
	/// </summary>
	private Vector3 swordStartPos;
	private Vector3 swordEndPos;
	private GameObject swordDimm;
	private Color dimmEndColor;
	private Color dimmStartColor;
	private tk2dSprite dimmSprite;

	private void OnSwordClicked()
	{
		// Reached by SendMessage from the top button; a tap while zoomed is ignored, and the
		// current position becomes the return point.
		if (!isScaleSwordAnimation)
		{
			swordStartPos = SwordIcon.transform.localPosition; // sword local position
			swordEndPos = new Vector3(SwordIcon.transform.localPosition.x, SwordIcon.transform.localPosition.y - 260f, SwordIcon.transform.localPosition.z - 20f);

			StartCoroutine(ScaleSwordUp());
		}
	}
	private IEnumerator ScaleSwordUp()
	{
		// The flag is set before any wait, so a second tap cannot start a second zoom.
		isScaleSwordAnimation = true;

		InputBlocker.SetActive(true);

		if (SelectedTreeItem != null)
			SelectedTreeItem.HideSelector(true);

		// scale
		Vector3 startScale = Vector3.one;
		Vector3 endScale = new Vector3(1.5f, 1.5f, 1.5f);

		// dimm
		Vector3 dimmEnd = new Vector3(this.dimm.transform.localPosition.x, this.dimm.transform.localPosition.y, this.dimmZPosOnUpgrade);
		swordDimm = Instantiate(dimm.gameObject, dimmEnd, Quaternion.identity) as GameObject;
		// Tapping the overlay copy calls OnSwordClickedHide by name via SendMessage.
		swordDimm.GetComponent<tk2dUIItem>().sendMessageTarget = base.gameObject;
		swordDimm.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "OnSwordClickedHide";

		swordDimm.SetActive(true);
		dimmSprite = swordDimm.GetComponent<tk2dSprite>();
		dimmStartColor = new Color(dimmSprite.color.r, dimmSprite.color.g, dimmSprite.color.b, 0); // color start
		dimmEndColor = new Color(dimmStartColor.r, dimmStartColor.g, dimmStartColor.b, 0.8f); // color end
		dimmSprite.color = dimmStartColor;


		// анимация
		yield return new WaitForSeconds(0.25f);
		// A 0.25 s pause, then about 0.5 s of zoom; the flag stays true, so the sword remains
		// zoomed until closed.
		yield return StartCoroutine(this.AnimSwordMove(true, dimmSprite, dimmStartColor, dimmEndColor, swordStartPos, swordEndPos, startScale, endScale));
		// конец анимации

		InputBlocker.SetActive(false);
	}

	private void OnSwordClickedHide()
	{
		// Has no guard of its own; the overlay tap and Update's Escape check are its only callers
		// here.
		StartCoroutine(ScaleSwordDown());
	}
	private IEnumerator ScaleSwordDown()
	{
		InputBlocker.SetActive(true);

		yield return StartCoroutine(this.AnimSwordMove(false, dimmSprite, dimmEndColor, dimmStartColor, swordEndPos, swordStartPos, Vector3.one * 1.5f, Vector3.one));

		Destroy(swordDimm);

		if (SelectedTreeItem != null)
			SelectedTreeItem.ShowSelector();

		InputBlocker.SetActive(false);
		// Cleared last, so Escape and Hide stay refused until the sword is fully back.
		isScaleSwordAnimation = false;
	}

	/// <summary>
	/// t grows by 2 per scaled second, so each move lasts about 0.5 s. Zooming in uses easeOutBack
	/// and zooming out uses easeInBack, while the overlay colour blends linearly.
	/// </summary>
	private IEnumerator AnimSwordMove(bool easeOut, tk2dSprite dimmSprite, Color startColor, Color endColor, Vector3 startPos, Vector3 endPos, Vector3 startScale, Vector3 endScale)
	{
		if (easeOut)
		{
			float t = 0f;
			while (t < 1f)
			{
				dimmSprite.color = Color.Lerp(startColor, endColor, t);
				this.SwordIcon.transform.localPosition = myTween.easeOutBack(startPos, endPos, t);
				this.SwordIcon.transform.localScale = myTween.easeOutBack(startScale, endScale, t);
				yield return null;
				t += 2f * Time.deltaTime;
			}
		}
		else
		{
			float t = 0f;
			while (t < 1f)
			{
				dimmSprite.color = Color.Lerp(startColor, endColor, t);
				this.SwordIcon.transform.localPosition = myTween.easeInBack(startPos, endPos, t);
				this.SwordIcon.transform.localScale = myTween.easeInBack(startScale, endScale, t);
				yield return null;
				t += 2f * Time.deltaTime;
			}
		}

		// The loop exits with t at or past 1, so the exact end values are set here.
		this.SwordIcon.transform.localPosition = endPos;
		this.SwordIcon.transform.localScale = endScale;

		yield return null;
	}

	///////////////////////////////////b l i c k - button///////////////////////////////////
	private IEnumerator ShowScrollButton() // анимация кнопки появления (мигает под арбалетом)
	{
		this.ButtonScroll.gameObject.SetActive(true);
		// Snaps to y 332 first, then eases to y 373 at a speed of 4, about 0.25 s.
		ButtonScroll.transform.localPosition = new Vector3(this.ButtonScroll.transform.localPosition.x, 332f, this.ButtonScroll.transform.localPosition.z);

		yield return null;

		Vector3 startPos = this.ButtonScroll.transform.localPosition;
		Vector3 endPos = new Vector3(this.ButtonScroll.transform.localPosition.x, 373f, this.ButtonScroll.transform.localPosition.z);

		float t = 0f;
		while (t < 1f)
		{
			this.ButtonScroll.transform.localPosition = myTween.easeInBack(startPos, endPos, t);
			yield return null;
			t += 4f * Time.deltaTime;
		}

		this.ButtonScroll.transform.localPosition = endPos;

		// The glow blinks only while the same PlayerPrefs flag used by InitNotificationIcon is 1.
		if (PlayerPrefs.GetInt("not_swordIconMap", 0) == 1)
		{
			StartCoroutine(AnimBlickScrollButton());
		}

		yield return null;
	}

	private IEnumerator AnimBlickScrollButton()
	{
		ButtonScrollGlow.gameObject.SetActive(true);

		// Checked once per cycle, so each fade of about 0.5 s up and 0.5 s down completes before
		// the loop can end.
		while (ButtonScrollGlow.gameObject.activeInHierarchy)
		{
			float i = 0f;
			while (i < 1f) // alpha top
			{
				ButtonScrollGlow.color = new Color(ButtonScrollGlow.color.r, ButtonScrollGlow.color.g, ButtonScrollGlow.color.b, i);
				yield return null;
				i += 2f * Time.deltaTime;
			}

			i = 1f;
			while (i >= 0f) // alpha bottom
			{
				ButtonScrollGlow.color = new Color(ButtonScrollGlow.color.r, ButtonScrollGlow.color.g, ButtonScrollGlow.color.b, i);
				yield return null;
				i -= 2f * Time.deltaTime;
			}
		}
	}

	private IEnumerator HideScrollButton() // анимация кнопки скрытия (быстрее чем появления)
	{
		// Does nothing when the button is already inactive; otherwise it reverses ShowScrollButton
		// and then deactivates it.
		if (this.ButtonScroll.gameObject.activeInHierarchy)
		{
			ButtonScroll.transform.localPosition = new Vector3(this.ButtonScroll.transform.localPosition.x, 373f, this.ButtonScroll.transform.localPosition.z);
			yield return null;

			Vector3 startPos = this.ButtonScroll.transform.localPosition;
			Vector3 endPos = new Vector3(this.ButtonScroll.transform.localPosition.x, 332f, this.ButtonScroll.transform.localPosition.z);

			float t = 0f;
			while (t < 1f)
			{
				this.ButtonScroll.transform.localPosition = myTween.easeOutBack(startPos, endPos, t);
				yield return null;
				t += 4f * Time.deltaTime;
			}

			this.ButtonScroll.transform.localPosition = endPos;
			this.ButtonScroll.gameObject.SetActive(false);
		}

		yield return null;
	}

	private IEnumerator AnimNotification()
	{
		// Each cycle: pop in for about 0.5 s, hold 2 s, shrink for about 0.5 s, pause 0.3 s, and
		// repeat while the icon is active.
		while (this.NotificationIcon.gameObject.activeInHierarchy)
		{
			float t = 0f;
			while (t < 1f)
			{
				this.NotificationIcon.transform.localScale = myTween.easeOutBack(Vector3.zero, Vector3.one, t);
				yield return null;
				t += 2f * Time.deltaTime;
			}
			this.NotificationIcon.transform.localScale = Vector3.one;

			yield return new WaitForSeconds(2f);

			t = 0f;
			while (t < 1f)
			{
				this.NotificationIcon.transform.localScale = myTween.easeInBack(Vector3.one, Vector3.zero, t);
				yield return null;
				t += 2f * Time.deltaTime;
			}
			this.NotificationIcon.transform.localScale = Vector3.zero;

			yield return new WaitForSeconds(0.3f);
		}
	}
}
